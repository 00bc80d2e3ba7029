// Stand-in for the app's web servers (homepage, cloud): an HttpListener on 127.0.0.1 that serves the files of a folder by URL path.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

public static class LocalServer
{
    private static HttpListener s_Listener;
    private static string s_Folder;
    private static string s_BaseUrl;

    // Serves folder (404 for anything outside it or missing) on a free port, sends every UnityWebRequest and WWW there
    // through UNITY_WEB_SERVER, and returns the base URL. A later call only changes the folder.
    public static string Start(string folder)
    {
        s_Folder = Path.GetFullPath(folder);
        if (s_Listener == null)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            s_BaseUrl = "http://127.0.0.1:" + port;
            s_Listener = new HttpListener();
            s_Listener.Prefixes.Add(s_BaseUrl + "/");
            s_Listener.Start();
            Task.Run(Serve);
        }
        Environment.SetEnvironmentVariable("UNITY_WEB_SERVER", s_BaseUrl);
        return s_BaseUrl;
    }

    private static async Task Serve()
    {
        while (s_Listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await s_Listener.GetContextAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Answer(context));
        }
    }

    private static void Answer(HttpListenerContext context)
    {
        var response = context.Response;
        try
        {
            string rel = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
            string file = Path.GetFullPath(Path.Combine(s_Folder, rel));
            if (file.StartsWith(s_Folder + Path.DirectorySeparatorChar) && File.Exists(file))
            {
                byte[] data = File.ReadAllBytes(file);
                response.ContentLength64 = data.Length;
                response.OutputStream.Write(data, 0, data.Length);
            }
            else response.StatusCode = 404;
            response.Close();
        }
        catch (Exception) { response.Abort(); }
    }
}
