namespace DrariFen.DeepSpace
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// This is list of Messier Objects with possibility to work with all Messier like data in one place
    ///  - Example: set quadSizeDef or enableFindingTextObject to all objects at once
    /// </summary>
    public class MessierData : MonoBehaviour
    {
        public float quadSizeDef = 0.014f;
        /// <summary>
        /// Explicit values, because the field is stored as an integer. Renumbering would change
        /// saved settings.
        /// </summary>
        public enum EnableFindingPointerObject { All = 0, Major = 1, None = 2 }
        public EnableFindingPointerObject enableFindingPointerObject = EnableFindingPointerObject.Major;
        public List<MessierObject> messierObjects = new List<MessierObject>();
    }
}
