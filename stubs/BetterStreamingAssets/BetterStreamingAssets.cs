// Stand-in for the BetterStreamingAssets library: reads files under Application.streamingAssetsPath by relative path.
using System.IO;
using UnityEngine;

public static class BetterStreamingAssets
{
    private static string s_Root;

    public static string Root => s_Root ?? Application.streamingAssetsPath;

    public static void Initialize() { s_Root = Application.streamingAssetsPath; }

    /// <summary>
    /// Plain files only; the library also reads Android's APK-packed streaming assets.
    /// </summary>
    private static string Full(string path) => Path.Combine(Root, (path ?? "").Replace('\\', '/').TrimStart('/'));

    public static bool FileExists(string path) => !string.IsNullOrEmpty(path) && File.Exists(Full(path));
    public static byte[] ReadAllBytes(string path) => File.ReadAllBytes(Full(path));
    public static string ReadAllText(string path) => File.ReadAllText(Full(path));
}
