// Markers: VREngine imports the namespaces com.kleberswf.unity.stores.integration and com.kleberswf.unity.i18n
// (as the aliases Stores and UnityI18N) and uses nothing from them.
namespace com.kleberswf.unity.stores.integration {
  internal static class Marker {
  }
}

namespace com.kleberswf.unity.i18n {
  internal static class Marker {
  }
}
