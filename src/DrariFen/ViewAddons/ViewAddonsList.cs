/*
 * Holds a view's interaction modes and add-ons, checks that each one is assigned, and controls
 * which of them are active. Init builds the interacts list, then the addons list, then all as
 * interacts followed by addons, hands the view to every entry and deactivates them all. Every
 * public method runs Init first, except the empty-input path of DeserializeActiveAddons. The set
 * of active entries can be saved as a string of type names and restored from it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DrariFen.ViewAddons
{
    public class ViewAddonsList : MonoBehaviour
    {
        public View view;

        /// <summary>
        /// Filled only by Init; the lists stay empty if any reference is missing.
        /// </summary>
        [System.NonSerialized]
        public List<ViewAddon> all = new List<ViewAddon>();
        [System.NonSerialized]
        public List<ViewAddon> addons = new List<ViewAddon>();
        [System.NonSerialized]
        public List<ViewInteract> interacts = new List<ViewInteract>();


        public ViewInteractLook interactLook;
        public ViewInteractOrbit interactOrbit;
        public ViewInteractFirstPerson interactFirstPerson;
        public ViewInteractMove interactMove;
        public BodiesEnabler bodiesEnabler;
        public DSOEnabler dsoEnabler;
        public Schematizer schematizer;
        public ViewAddons.SphereGrid.SphereGridAddon sphereGrid;
        public ViewAddons.GroundGrid.GroundGridAddon groundGrid;
        public ViewAddons.PositionLines.PositionLinesAddon positionLines;
        public ViewAddons.ScreenTopics.ScreenTopicsAddon screenTopics;
        public ViewAddons.SelectionBox.SelectionBoxAddon selectionBox;
        public ViewAddons.SearchPointer.SearchPointerAddon searchPointer;
        public ViewAddons.LensFlares.LensFlaresAddon lensFlares;
        public AutoAmbient autoAmbient;
        public FastOptions fastOptions;
        public PathLineVisibility pathLineVisibility;
        public BodyTopicsVisibility bodyTopicsVisibility;
        public ViewAddons.PlanetStructure.PlanetStructureAddon planetStructure;
        public BodyDrag bodyDrag;

        bool initDone;

        /// <summary>
        /// initDone is set before the checks, so once a missing reference has been logged Init
        /// never runs again and every list stays empty.
        /// </summary>
        public void Init()
        {
            if (initDone) return;
            initDone = true;

            if (interactLook == null)
            {
                Debug.LogError("ViewInteractLook Missing!");
                return;
            }
            if (interactOrbit == null)
            {
                Debug.LogError("ViewInteractOrbit Missing!");
                return;
            }
            if (interactFirstPerson == null)
            {
                Debug.LogError("ViewInteractFirstPerson Missing!");
                return;
            }
            if (interactMove == null)
            {
                Debug.LogError("ViewInteractMove Missing!");
                return;
            }
            if (bodiesEnabler == null)
            {
                Debug.LogError("BodiesEnabler Missing!");
                return;
            }
            if (dsoEnabler == null)
            {
                Debug.LogError("DSOEnabler Missing!");
                return;
            }
            if (schematizer == null)
            {
                Debug.LogError("Schematizer Missing!");
                return;
            }
            if (sphereGrid == null)
            {
                Debug.LogError("SphereGridAddon Missing!");
                return;
            }
            if (groundGrid == null)
            {
                Debug.LogError("GroundGridAddon Missing!");
                return;
            }
            if (screenTopics == null)
            {
                Debug.LogError("ScreenTopicsAddon Missing!");
                return;
            }
            if (selectionBox == null)
            {
                Debug.LogError("SelectionBox Missing!");
                return;
            }
            if (positionLines == null)
            {
                Debug.LogError("PositionLines Missing!");
                return;
            }
            if (lensFlares == null)
            {
                Debug.LogError("LensFlaresAddon Missing!");
                return;
            }
            if (autoAmbient == null)
            {
                Debug.LogError("AutoAmbient Addon Missing!");
                return;
            }
            if (searchPointer == null)
            {
                Debug.LogError("SearchPointerAddon Missing!");
                return;
            }
            if (fastOptions == null)
            {
                Debug.LogError("FastOptions Missing!");
                return;
            }
            if (pathLineVisibility == null)
            {
                Debug.LogError("PathLineVisibility Missing!");
                return;
            }
            if (bodyTopicsVisibility == null)
            {
                Debug.LogError("BodyTopicsVisibility Missing!");
                return;
            }
            if (planetStructure == null)
            {
                Debug.LogError("PlanetStructureAddon Missing!");
                return;
            }
            if (bodyDrag == null)
            {
                Debug.LogError("BodyDragAddon Missing!");
                return;
            }

            interacts.Add(interactLook); // [0]
            interacts.Add(interactOrbit); // [1]
            interacts.Add(interactFirstPerson); // [2]
            interacts.Add(interactMove); // [3]

            addons.Add(bodiesEnabler); // [0]
            addons.Add(dsoEnabler); // [1]
            addons.Add(schematizer); // [2]
            addons.Add(sphereGrid); // [3]
            addons.Add(groundGrid); // [4]
            addons.Add(positionLines); // [5]
            addons.Add(screenTopics); // [6]
            addons.Add(selectionBox); // [7]
            addons.Add(searchPointer); // [8]
            addons.Add(lensFlares); // [9]
            addons.Add(autoAmbient); // [10]
            addons.Add(fastOptions); // [11]
            addons.Add(pathLineVisibility); // [12]
            addons.Add(bodyTopicsVisibility); // [13]
            addons.Add(planetStructure); // [14]
            addons.Add(bodyDrag); // [15]

            // Interacts come first in all, so serialization lists them before the add-ons.
            foreach (ViewInteract interact in interacts)
            {
                all.Add(interact);
            }
            foreach (ViewAddon addon in addons)
            {
                all.Add(addon);
            }

            // Each entry gets the view before DisableAll; an entry that was active registers here
            // and is then unregistered through OnDisable.
            foreach (ViewAddon addon in all)
            {
                addon.Init(view);
            }

            DisableAll();
        }

        /// <summary>
        /// Activates only the add-ons; the interacts keep whatever state they had.
        /// </summary>
        public void EnableAllAddons()
        {
            Init();
            foreach (ViewAddon addon in addons)
            {
                addon.gameObject.SetActive(true);
            }
        }

        public void DisableAll()
        {
            Init();
            foreach (ViewAddon addon in all)
            {
                addon.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Leaves exactly the given interact active, and null or an interact not in the list
        /// deactivates them all; ResetImmediate runs only on the change to active, not when the
        /// interact was already active.
        /// </summary>
        public void SetInteract(ViewInteract interact)
        {
            Init();
            foreach (ViewInteract otherInteract in interacts)
            {
                var nextActive = otherInteract == interact;
                if (nextActive != otherInteract.gameObject.activeSelf)
                {
                    otherInteract.gameObject.SetActive(nextActive);
                    if (nextActive)
                    {
                        otherInteract.ResetImmediate();
                    }
                }
            }
        }

        /// <summary>
        /// Deactivates every interact without resetting any of them.
        /// </summary>
        public void ClearInteracts()
        {
            Init();
            foreach (var otherInteract in interacts)
            {
                if (otherInteract.gameObject.activeSelf)
                    otherInteract.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Activates exactly the interacts found in the array, with null meaning none, and resets
        /// each one that becomes active.
        /// </summary>
        public void SetInteract(params ViewInteract[] interacts)
        {
            Init();
            foreach (var otherInteract in this.interacts)
            {
                var nextActive = interacts != null && System.Array.IndexOf(interacts, otherInteract) != -1;
                if (nextActive != otherInteract.gameObject.activeSelf)
                {
                    otherInteract.gameObject.SetActive(nextActive);
                    if (nextActive)
                    {
                        otherInteract.ResetImmediate();
                    }
                }
            }
        }

        /// <summary>
        /// Joins the runtime type names of active entries with '|' in the order of all, such as
        /// "DrariFen.ViewAddons.Schematizer" when only the schematizer is active; with none active
        /// the result is an empty string.
        /// </summary>
        public string SerializeActiveAddons()
        {
            Init();
            string result = "";
            for (int i = 0; i < all.Count; i++)
            {
                if (!all[i].gameObject.activeSelf) continue;
                result += (!string.IsNullOrEmpty(result) ? "|" : "")  + all[i].GetType().ToString();
            }

            return result;
        }

        /// <summary>
        /// The empty case skips Init, so before Init has run all is empty and nothing changes;
        /// otherwise each entry becomes active exactly when its type name is among the
        /// '|'-separated names, and unknown names are ignored.
        /// </summary>
        public void DeserializeActiveAddons(string from)
        {
            if (string.IsNullOrEmpty(from))
            {
                for (int i = 0; i < all.Count; i++)
                {
                    all[i].gameObject.SetActive(false);
                }
                return;
            }
            
            Init();
            string[] split = from.Split('|');
            for (int i = 0; i < all.Count; i++)
            {
                all[i].gameObject.SetActive(System.Array.IndexOf(split, all[i].GetType().ToString()) != -1);
            }
        }
    }
}
