// Stand-in for Unity's UnityEngine.EventSystems: RaycastResult and BaseRaycaster, what EventSystem.RaycastAll gathers its hits from.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unity's struct also has module, index and hit-position fields.
    /// </summary>
    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
        public int depth;
        public int sortingOrder;
    }

    // A raycaster (the UI's GraphicRaycaster, say) appends the objects under the pointer while it is enabled.
    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> s_Enabled = new List<BaseRaycaster>();
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        protected override void OnEnable() { base.OnEnable(); s_Enabled.Add(this); }
        protected override void OnDisable() { s_Enabled.Remove(this); base.OnDisable(); }
    }
}
