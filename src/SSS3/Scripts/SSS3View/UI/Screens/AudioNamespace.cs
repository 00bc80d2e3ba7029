// Marker: SSS3UIScreen_Ads imports the namespace DrariFen.Audio and uses nothing from it.
namespace DrariFen.Audio
{
    internal static class Marker
    {
    }
}
