// BundleLoader.BundleSource under its short name, so that BundleSource.Source names the same sources.
public class BundleSource : BundleLoader.BundleSource
{
    public BundleSource(string _filePath, long _fileSizeBytes = 0, Source _source = Source.Default, int _version = 1) : base(_filePath, _fileSizeBytes, _source, _version)
    {
    }

    // the name of a standalone bundle without its ending, as SolarBundleExternal's (Models/iss_mac.bundle)
    public static string NameWithoutPostFix(string fileName)
    {
        const string PostFix = "_mac.bundle";
        return fileName.EndsWith(PostFix) ? fileName.Remove(fileName.Length - PostFix.Length) : fileName;
    }
}
