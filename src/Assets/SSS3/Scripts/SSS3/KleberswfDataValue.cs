// Marker: SSS3Engine imports the namespace com.kleberswf.lib.data.value and uses nothing from it.
namespace com.kleberswf.lib.data.value {
    internal static class Marker {
    }
}
