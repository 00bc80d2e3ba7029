// Marker: ControlSSS3 imports the namespace com.kleberswf.lib.plugins and uses nothing from it.
namespace com.kleberswf.lib.plugins {
    internal static class Marker {
    }
}
