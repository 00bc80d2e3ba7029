// Marker: ControlSSS3 imports the namespace com.kleberswf.lib.ui and uses nothing from it.
namespace com.kleberswf.lib.ui {
    internal static class Marker {
    }
}
