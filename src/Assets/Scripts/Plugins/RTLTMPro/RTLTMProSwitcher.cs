/*
 * Switches TextMeshPro text between normal rendering and right-to-left rendering from a singleton.
 * Switching to RTL attaches an RTLTMProComponent to each target; that component hides the original
 * TMP component, creates an RTLTextMeshPro or RTLTextMeshPro3D child, and in every LateUpdate
 * copies the original's style and text into it with rich-text tags reversed. Switching back undoes
 * all of that. In Auto mode the I2 localization language code decides on each localize event and
 * level load, with "fa" and "he" selecting RTL. With FindType None the targets are the fields
 * reported through OnFieldCreate; other find types search the scene or all loaded objects, and
 * LateUpdate repeats that search about once a second after RTL has been used.
 */
using System.Collections.Generic;
using I2.Loc;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using com.kleberswf.lib.core;
using UnityEngine.SceneManagement;

namespace DrariFen;


[Prefab("RTLTMProSwitcher", true)]
public class RTLTMProSwitcher : Singleton<RTLTMProSwitcher>
{
    public enum FindType
    {
        None,
        SceneOnly,
        SceneAndPrefabs
    }

    public enum FieldType
    {
        Original,
        RTL
    }

    public enum UpdateType
    {
        Manual,
        Auto
    }

    /// <summary>
    /// None makes SwitchToRTL use the fields list and SwitchToOriginal use RTLTMProComponent.all;
    /// SceneOnly and SceneAndPrefabs search with FindObjectsOfType or
    /// Resources.FindObjectsOfTypeAll instead.
    /// </summary>
    private FindType findType = FindType.None;
    private FieldType fieldType = FieldType.Original;
    private UpdateType updateType = UpdateType.Manual;

    /// <summary>
    /// Set on the first switch to RTL and not cleared by this class; it turns on the periodic
    /// rescan in LateUpdate.
    /// </summary>
    private bool wasRTL;
    public FindType GetFindType() => findType;
    public FieldType GetFieldType() => fieldType;
    public UpdateType GetUpdateType() => updateType;


    /// <summary>
    /// -1 means no rescan has run, so the next eligible LateUpdate rescans at once;
    /// updateFrequencyPS is the gap in seconds between rescans.
    /// </summary>
    private float updateFrequencyTimeLast = -1f;
    private float updateFrequencyPS = 1f;
    /// <summary>
    /// Text objects reported through OnFieldCreate, excluding RTL components; these are the targets
    /// when findType is None.
    /// </summary>
    public List<TMP_Text> fields = new();
    /// <summary>
    /// Mirrors the TMP text on its own GameObject into a child RTL text object while registered,
    /// and puts everything back on unregister.
    /// </summary>
    public class RTLTMProComponent : MonoBehaviour
    {
        private RTLTextMeshPro rtlUI;
        private RTLTextMeshPro3D rtl3D;
        private RectTransform rtlRT;
        private Component rtl;

        private TextMeshProUGUI tmproUI;
        private TextMeshPro tmpro3D;
        private RectTransform tmproRT;
        private Component tmpro;

        private VerticalLayoutGroup tmproVGroup;
        private bool registered = false;
        public bool IsRegistered() => registered;

        /// <summary>
        /// Filled by static Register, which appends on every call, so a component can appear more
        /// than once; entries leave through static UnRegister, or in SwitchToOriginal when their
        /// object is destroyed.
        /// </summary>
        public static List<RTLTMProComponent> all = new();
        private static string[] excludeNames = new string[]
        {
            // dont copy isRightToLeftText, text, fontSharedMaterials or fontMaterials
            "isRightToLeftText",
            "text",
            "fontSharedMaterials",
            "fontMaterials",
        };

        /// <summary>
        /// Works only in play mode and on objects with a TextMeshProUGUI or TextMeshPro. It reuses
        /// an existing RTLTMProComponent or adds one, and the instance Register returns at once if
        /// that component is already registered.
        /// </summary>
        public static RTLTMProComponent Register(GameObject gameObject)
        {
            if (!Application.isPlaying)
            {
                Debug.LogError("error - cannot register RTLTMProComponent when application is not playing");
                return null;
            }

            if (gameObject.GetComponent<TextMeshProUGUI>() == null &&
                gameObject.GetComponent<TextMeshPro>() == null)
            {
                Debug.LogError("error - no TMPro component found for RTLTMProComponent gameObject");
                return null;
            }

            var rtl = gameObject.GetComponent<RTLTMProComponent>();

            if (rtl == null)
            {
                rtl = gameObject.AddComponent<RTLTMProComponent>();
            }

            rtl.Register();
            all.Add(rtl);
            return rtl;
        }

        /// <summary>
        /// Does nothing when the object has no RTLTMProComponent.
        /// </summary>
        public static void UnRegister(GameObject gameObject)
        {
            var rtl = gameObject.GetComponent<RTLTMProComponent>();

            if (rtl != null)
            {
                UnRegister(rtl);
            }
        }

        /// <summary>
        /// Restores the original text first, then drops one list entry and destroys the component
        /// immediately, so the object is left as it was before registration.
        /// </summary>
        public static void UnRegister(RTLTMProComponent rtlComponent)
        {
            rtlComponent.UnRegister();
            all.Remove(rtlComponent);
            DestroyImmediate(rtlComponent);
        }

        /// <summary>
        /// Any failed check clears registered and disables the component, so LateUpdate stops
        /// mirroring. On success the original TMP is switched off and the RTL child becomes what is
        /// drawn.
        /// </summary>
        public void Register()
        {
            if (!Application.isPlaying)
            {
                registered = false;
                enabled = false;
                Debug.LogError("error - cannot register RTLTMProComponent when application is not playing");
                return;
            }

            if (registered)
                return;

            registered = true;

            tmproUI = transform.GetComponent<TextMeshProUGUI>();
            tmpro3D = transform.GetComponent<TextMeshPro>();
            tmproRT = transform.GetComponent<RectTransform>();

            // find tmpro type

            if (tmproUI != null)
            {
                tmpro = tmproUI;
            }
            else if (tmpro3D != null)
            {
                tmpro = tmpro3D;
            }
            else
            {
                tmpro = null;
            }

            if (tmpro == null)
            {
                registered = false;
                enabled = false;
                Debug.LogError("error - no TMPro component found on RTLTMProComponent gameObject");
                return;
            }

            // find or create rtl

            rtlUI = GetComponentInChildren<RTLTextMeshPro>(true);
            rtl3D = GetComponentInChildren<RTLTextMeshPro3D>(true);

            // A UI text keeps only a UI RTL child and a 3D text only a 3D one; a child of the
            // other kind is destroyed first.
            if (tmproUI != null)
            {
                if (rtl3D != null)
                {
                    DestroyImmediate((rtl3D.gameObject));
                    rtl3D = null;
                }

                if (rtlUI == null)
                {
                    rtlUI = new GameObject("RTL UI Component").AddComponent<RTLTextMeshPro>();
                    rtlUI.transform.SetParent(transform, false);
                }

                rtlUI.gameObject.SetActive(true);
            }

            if (tmpro3D != null)
            {
                if (rtlUI != null)
                {
                    DestroyImmediate((rtlUI.gameObject));
                    rtlUI = null;
                }

                if (rtl3D == null)
                {
                    rtl3D = new GameObject("RTL 3D Component").AddComponent<RTLTextMeshPro3D>();
                    rtl3D.transform.SetParent(transform, false);
                    rtl3D.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
                }

                rtl3D.gameObject.SetActive(true);
            }

            if (rtlUI != null)
            {
                rtl = rtlUI;
            }
            else if (rtl3D != null)
            {
                rtl = rtl3D;
            }
            else
            {
                rtl = null;
            }


            if (rtl == null)
            {
                registered = false;
                enabled = false;
                Debug.LogError("error - RTLTMProComponent cound not be registered / components not valid");
                return;
            }

            rtlRT = rtl.GetComponent<RectTransform>();

            // disable TMP
            if (tmproUI != null)
            {
                // Only rendering is switched off; the original stays the source of text and style
                // for UpdateValues.
                tmproUI.enabled = false;
            }
            else if (tmpro3D != null)
            {
                tmpro3D.enabled = false;
            }

            // The layout group centers the RTL child inside the original's rect without stretching
            // it to the full width or height.
            if (tmproUI != null)
            {
                tmproVGroup = gameObject.GetComponent<VerticalLayoutGroup>();

                if (tmproVGroup == null)
                {
                    tmproVGroup = gameObject.AddComponent<VerticalLayoutGroup>();
                }

                tmproVGroup.enabled = true;
                tmproVGroup.childForceExpandWidth = false;
                tmproVGroup.childForceExpandHeight = false;
                tmproVGroup.childAlignment = TextAnchor.MiddleCenter;
            }

            // deactivate (yes I said deactivate) sub meshes

            TMP_SubMeshUI[] subMeshUIs = GetComponentsInChildren<TMP_SubMeshUI>(false);

            TMP_SubMesh[] subMeshes = GetComponentsInChildren<TMP_SubMesh>(false);

            for (int a = 0; a < subMeshUIs.Length; a++)
            {
                subMeshUIs[a].gameObject.SetActive(false);
            }

            for (int a = 0; a < subMeshes.Length; a++)
            {
                subMeshes[a].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Undoes Register in reverse; the registered guard makes a second call a no-op.
        /// </summary>
        public void UnRegister()
        {
            if (!registered)
                return;

            registered = false;

            if (tmproUI != null)
            {
                // The layout group is looked up again if the field is empty, and it is removed
                // whether Register added it or found it already there.
                tmproVGroup ??= gameObject.GetComponent<VerticalLayoutGroup>();

                if (tmproVGroup != null)
                {
                    DestroyImmediate(tmproVGroup);
                    tmproVGroup = null;
                }
            }

            if (rtlUI != null)
            {
                DestroyImmediate(rtlUI.gameObject);
                rtlUI = null;
            }

            if (rtl3D != null)
            {
                DestroyImmediate(rtl3D.gameObject);
                rtl3D = null;
            }


            if (tmproUI != null)
            {
                tmproUI.enabled = true;
            }
            else if (tmpro3D != null)
            {
                tmpro3D.enabled = true;
            }

            TMP_SubMeshUI[] subMeshUIs = GetComponentsInChildren<TMP_SubMeshUI>(true);

            TMP_SubMesh[] subMeshes = GetComponentsInChildren<TMP_SubMesh>(true);

            for (int a = 0; a < subMeshUIs.Length; a++)
            {
                subMeshUIs[a].gameObject.SetActive(true);
            }

            for (int a = 0; a < subMeshes.Length; a++)
            {
                subMeshes[a].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Style is copied every frame, but the text is reprocessed only when the source text
        /// differs from archivedText, so unchanged text is not rebuilt each frame.
        /// </summary>
        private void UpdateValues()
        {
            if (tmproUI != null && rtlUI != null)
            {
                CopyTMProValues(tmproUI, rtlUI);

                if (rtlUI.archivedText != tmproUI.text)
                {
                    string textFrom = tmproUI.text;
                    // The tag-free text is used only for its length: force fix is on for 1 to 49
                    // visible characters. For example, "<b>hi</b>" gives "hi", length 2, which
                    // turns it on.
                    string textOnlyFrom = RemoveTags(textFrom);

                    rtlUI.archivedText = textFrom;
                    rtlUI.PreserveNumbers = true;
                    rtlUI.FixTags = false; // no tags preserved in text only mode
                    rtlUI.SetForceFix(textOnlyFrom.Length > 0 && textOnlyFrom.Length < 50);

                    rtlUI.isRightToLeftText = true;
                    // FixTags is off, so the tags are reversed here by InvertTags before the text
                    // is handed to the RTL component.
                    rtlUI.text = InvertTags(textFrom);

                    rtlUI.UpdateSupport();
                    rtlUI.UpdateText();
                }
            }
            else if (tmpro3D != null && rtl3D != null)
            {
                CopyTMProValues(tmpro3D, rtl3D);

                if (rtl3D.archivedText != tmpro3D.text)
                {
                    string textFrom = tmpro3D.text;
                    string textOnlyFrom = RemoveTags(textFrom);

                    rtl3D.archivedText = textFrom;
                    rtl3D.PreserveNumbers = true;
                    rtl3D.FixTags = false; // no tags preserved in text only mode
                    rtl3D.SetForceFix(textOnlyFrom.Length > 0 && textOnlyFrom.Length < 50);

                    rtl3D.isRightToLeftText = true;
                    rtl3D.text = InvertTags(textFrom);

                    rtl3D.UpdateSupport();
                    rtl3D.UpdateText();
                }
            }

            // The RTL child takes the original's layer so the same camera culling applies to it.
            rtl.gameObject.layer = tmpro.gameObject.layer;
        }

        /// <summary>
        /// Running in LateUpdate mirrors text and style changed during this frame's Update calls in
        /// the same frame.
        /// </summary>
        private void LateUpdate()
        {
            if (!registered)
                return;

            UpdateValues();
        }

        /// <summary>
        /// Copies font, color, size, spacing, wrapping, overflow, visibility and render settings,
        /// but not the text, isRightToLeftText or materials; UpdateValues sets the text fields
        /// itself.
        /// </summary>
        public static void CopyTMProValues(TMP_Text copyFrom, TMP_Text copyTo)
        {
            copyTo.font = copyFrom.font;
            copyTo.color = copyFrom.color;
            copyTo.alpha = copyFrom.alpha;

            copyTo.colorGradient = copyFrom.colorGradient;
            copyTo.colorGradientPreset = copyFrom.colorGradientPreset;
            copyTo.tintAllSprites = copyFrom.tintAllSprites;
            copyTo.overrideColorTags = copyFrom.overrideColorTags;
            copyTo.faceColor = copyFrom.faceColor;
            copyTo.outlineColor = copyFrom.outlineColor;
            copyTo.outlineWidth = copyFrom.outlineWidth;

            copyTo.fontSize = copyFrom.fontSize;
            copyTo.fontWeight = copyFrom.fontWeight;
            copyTo.enableAutoSizing = copyFrom.enableAutoSizing;
            copyTo.fontSizeMin = copyFrom.fontSizeMin;
            copyTo.fontSizeMax = copyFrom.fontSizeMax;
            copyTo.fontStyle = copyFrom.fontStyle;
            copyTo.alignment = copyFrom.alignment;
            copyTo.characterSpacing = copyFrom.characterSpacing;
            copyTo.wordSpacing = copyFrom.wordSpacing;
            copyTo.lineSpacing = copyFrom.lineSpacing;
            copyTo.lineSpacingAdjustment = copyFrom.lineSpacingAdjustment;
            copyTo.paragraphSpacing = copyFrom.paragraphSpacing;
            copyTo.characterWidthAdjustment = copyFrom.characterWidthAdjustment;
            copyTo.enableWordWrapping = copyFrom.enableWordWrapping;
            copyTo.wordWrappingRatios = copyFrom.wordWrappingRatios;
            copyTo.overflowMode = copyFrom.overflowMode;
            copyTo.linkedTextComponent = copyFrom.linkedTextComponent;
            copyTo.enableKerning = copyFrom.enableKerning;
            copyTo.extraPadding = copyFrom.extraPadding;
            copyTo.richText = copyFrom.richText;
            copyTo.isOverlay = copyFrom.isOverlay;
            copyTo.isOrthographic = copyFrom.isOrthographic;
            copyTo.enableCulling = copyFrom.enableCulling;
            copyTo.ignoreVisibility = copyFrom.ignoreVisibility;
            copyTo.horizontalMapping = copyFrom.horizontalMapping;
            copyTo.verticalMapping = copyFrom.verticalMapping;
            copyTo.mappingUvLineOffset = copyFrom.mappingUvLineOffset;
            copyTo.renderMode = copyFrom.renderMode;
            copyTo.geometrySortingOrder = copyFrom.geometrySortingOrder;
            copyTo.firstVisibleCharacter = copyFrom.firstVisibleCharacter;
            copyTo.maxVisibleCharacters = copyFrom.maxVisibleCharacters;
            copyTo.maxVisibleWords = copyFrom.maxVisibleWords;
            copyTo.maxVisibleLines = copyFrom.maxVisibleLines;
            copyTo.useMaxVisibleDescender = copyFrom.useMaxVisibleDescender;
            copyTo.pageToDisplay = copyFrom.pageToDisplay;
            copyTo.margin = copyFrom.margin;
            copyTo.isUsingLegacyAnimationComponent = copyFrom.isUsingLegacyAnimationComponent;
            copyTo.autoSizeTextContainer = copyFrom.autoSizeTextContainer;
            copyTo.isVolumetricText = copyFrom.isVolumetricText;
        }

        /// <summary>
        /// Drops every character from a '&lt;' through the next '&gt;', and everything after a
        /// '&lt;' that is never closed. So "a&lt;b&gt;c" gives "ac", and "1 &lt; 2" gives "1 ".
        /// </summary>
        private static string RemoveTags(string textFrom)
        {
            string output = "";

            bool skip = false;

            for (int a = 0; a < textFrom.Length; a++)
            {
                char tc = textFrom[a];

                if (!skip)
                {
                    if (tc == '<')
                    {
                        skip = true;
                    }
                    else
                    {
                        output += tc;
                    }
                }
                else
                {
                    if (tc == '>')
                    {
                        skip = false;
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// Handles the first tag and its matching close, then recurses into the enclosed text and
        /// into the rest. For "x&lt;b&gt;hi&lt;/b&gt;y" the opening tag is "&lt;b&gt;" at 1 to 3
        /// and the close "&lt;/b&gt;" runs from 6 to 9. The inner text is "hi" and the rest is "y",
        /// giving "x&gt;b/&lt;hi&gt;b&lt;y".
        /// </summary>
        private static string InvertTags(string textFrom)
        {
            // Text with no closing tag, such as text containing only "<br>", comes back unchanged.
            if (string.IsNullOrEmpty(textFrom) || !textFrom.Contains("<") || !textFrom.Contains(">") ||
                !textFrom.Contains("</"))
            {
                return textFrom;
            }

            int startStyleStart = textFrom.IndexOf('<');

            if (startStyleStart == -1)
            {
                return textFrom;
            }

            string fixedTextStart = startStyleStart == 0 ? "" : textFrom.Substring(0, startStyleStart);

            int startStyleEnd = textFrom.Substring(startStyleStart).IndexOf('>');

            if (startStyleEnd == -1)
            {
                return textFrom;
            }

            // fixedTextStart is exactly startStyleStart characters long, so this turns the offset
            // within the substring into an index in textFrom.
            startStyleEnd += fixedTextStart.Length;

            string startStyle = textFrom.Substring(startStyleStart, startStyleEnd - startStyleStart + 1);

            string closeStyle = startStyle.Substring(1, startStyle.Length - 2);

            // Attributes are cut at '=', so "<color=red>" is closed by "</color>".
            if (closeStyle.Contains("="))
            {
                closeStyle = closeStyle.Substring(0, closeStyle.IndexOf('='));
            }

            closeStyle = "</" + closeStyle + ">";

            // The first matching close after the opening tag is taken, so with nested tags of the
            // same name the outer opening pairs with the inner close.
            int closeStyleIndex = textFrom.Substring(startStyleEnd).IndexOf(closeStyle);

            if (closeStyleIndex == -1)
            {
                return textFrom;
            }

            closeStyleIndex += startStyleEnd;

            int fixedTextEnd = closeStyleIndex + closeStyle.Length - 1;
            string textStart = textFrom.Substring(startStyleEnd + 1, closeStyleIndex - startStyleEnd - 1);
            string fixedTextEnd2 = textFrom.Length > fixedTextEnd + 1 ? textFrom.Substring(fixedTextEnd + 1) : "";

            return fixedTextStart +
                   InvertString(closeStyle) +
                   InvertTags(textStart) +
                   InvertString(startStyle) +
                   InvertTags(fixedTextEnd2);
        }

        /// <summary>
        /// Reverses character by character, so "&lt;/b&gt;" becomes "&gt;b/&lt;".
        /// </summary>
        private static string InvertString(string textFrom)
        {
            string invertedString = "";

            for (int a = 0; a < textFrom.Length; a++)
            {
                invertedString = textFrom[a] + invertedString;
            }

            return invertedString;
        }
    }

    /// <summary>
    /// Enters Auto mode once; removing the handler before adding it keeps it subscribed only once.
    /// findType is reset to None and the current language is applied straight away.
    /// </summary>
    public void RegisterAuto()
    {
        if (updateType == UpdateType.Auto) return;
        updateType = UpdateType.Auto;
        LocalizationManager.OnLocalizeEvent -= UpdateSceneLanguageOrUpdateType;
        LocalizationManager.OnLocalizeEvent += UpdateSceneLanguageOrUpdateType;

        findType = FindType.None;
        // Check the current language
        UpdateSceneLanguageOrUpdateType();
    }

    /// <summary>
    /// Unity calls this after a level loads. It re-evaluates the language, which changes nothing
    /// unless the mode is Auto and the language's direction differs from the current mode.
    /// </summary>
    private void OnLevelWasLoaded()
    {
        UpdateSceneLanguageOrUpdateType();
    }

    /// <summary>
    /// Edit-mode calls and RTL text objects themselves are ignored, so the RTL children created by
    /// registration never become targets. A field arriving while RTL is active is registered
    /// straight away, and the list does not check for duplicates.
    /// </summary>
    private void OnFieldCreate(TMP_Text field)
    {
        if (!Application.isPlaying || field is RTLTextMeshPro || field is RTLTextMeshPro3D)
        {
            return;
        }

        if (fieldType == FieldType.RTL)
        {
            RTLTMProComponent.Register(field.gameObject);
        }

        fields.Add(field);
    }

    /// <summary>
    /// Removes one occurrence from fields; its RTLTMProComponent, if any, is not touched here.
    /// </summary>
    private void OnFieldDestroy(TMP_Text field)
    {
        if (!Application.isPlaying || field is RTLTextMeshPro)
        {
            return;
        }

        fields.Remove(field);
    }

    /// <summary>
    /// Only acts in Auto mode; "fa" and "he" select RTL and every other language code selects the
    /// original.
    /// </summary>
    private void UpdateSceneLanguageOrUpdateType()
    {
        if (updateType != UpdateType.Auto)
            return;

        if (LocalizationManager.CurrentLanguageCode == "fa" || LocalizationManager.CurrentLanguageCode == "he")
        {
            SwitchToRTL();
        }
        else
        {
            SwitchToOriginal();
        }
    }

    /// <summary>
    /// No-op when already RTL. The recorded time makes the first periodic rescan in LateUpdate wait
    /// a full interval after this switch.
    /// </summary>
    public void SwitchToRTL()
    {
        if (fieldType == FieldType.RTL)
            return;

        fieldType = FieldType.RTL;
        wasRTL = true;
        List<TMP_Text> allTMProObjects = findType == FindType.None ? fields : GetAllTMProObjects(findType);


        foreach (var tmproObject in allTMProObjects)
        {
            RTLTMProComponent.Register(tmproObject.gameObject);
        }

        updateFrequencyTimeLast = Time.time;
    }

    public void SwitchToOriginal()
    {
        if (fieldType == FieldType.Original)
            return;

        fieldType = FieldType.Original;

        if (findType == FindType.None)
        {
            // Iterates backward because UnRegister removes entries from all. Entries whose object
            // was destroyed compare equal to null under Unity's rules and are just dropped.
            for (int a = RTLTMProComponent.all.Count - 1; a >= 0; a--)
            {
                if (RTLTMProComponent.all[a] == null)
                {
                    RTLTMProComponent.all.RemoveAt(a);
                    continue;
                }

                RTLTMProComponent.UnRegister(RTLTMProComponent.all[a]);
            }
        }
        else
        {
            // This search also returns inactive objects and components on assets. Components on
            // objects hidden with exactly HideInHierarchy, alone or with HideInInspector, are
            // skipped.
            RTLTMProComponent[] rtlComponents = Resources.FindObjectsOfTypeAll<RTLTMProComponent>();

            foreach (var rtlComponent in rtlComponents)
            {
                if (rtlComponent.gameObject.hideFlags != HideFlags.HideInHierarchy &&
                    rtlComponent.gameObject.hideFlags != (HideFlags.HideInHierarchy | HideFlags.HideInInspector))
                {
                    RTLTMProComponent.UnRegister(rtlComponent);
                }
            }
        }
    }

    /// <summary>
    /// Runs only for searching find types once RTL has been used. At most once per interval it
    /// searches again and registers or unregisters every found text according to the current mode,
    /// so objects spawned later follow it. With an interval of 1 and a last rescan at 10.0, the
    /// next one comes on the first frame after 11.0.
    /// </summary>
    private void LateUpdate()
    {
        if (findType != FindType.None)
        {
            if (wasRTL)
            {
                if (updateFrequencyTimeLast == -1f || Time.time > updateFrequencyTimeLast + updateFrequencyPS)
                {
                    updateFrequencyTimeLast = Time.time;

                    List<TMP_Text> allTMProObjects = GetAllTMProObjects(findType);

                    if (fieldType == FieldType.RTL)
                    {
                        foreach (var tmproObject in allTMProObjects)
                        {
                            RTLTMProComponent.Register(tmproObject.gameObject);
                        }
                    }
                    else
                    {
                        foreach (var tmproObject in allTMProObjects)
                        {
                            RTLTMProComponent.UnRegister(tmproObject.gameObject);
                        }
                    }
                }
            }
            else
            {
                updateFrequencyTimeLast = -1f;
            }
        }
    }

    /// <summary>
    /// Collects UI and 3D TMP components, leaving out RTL components so the children created by
    /// registration are never registered themselves.
    /// </summary>
    private static List<TMP_Text> GetAllTMProObjects(FindType findType)
    {
        TextMeshProUGUI[] uiComponents = GetAllObjects<TextMeshProUGUI>(findType);
        TextMeshPro[] mComponents = GetAllObjects<TextMeshPro>(findType);

        List<TMP_Text> output = new();

        for (int a = 0; a < uiComponents.Length; a++)
        {
            if (!(uiComponents[a] is RTLTextMeshPro))
            {
                output.Add(uiComponents[a]);
            }
        }

        for (int a = 0; a < mComponents.Length; a++)
        {
            if (!(mComponents[a] is RTLTextMeshPro3D))
            {
                output.Add(mComponents[a]);
            }
        }

        return output;
    }

    /// <summary>
    /// None gives null; both callers reach this only with another find type.
    /// </summary>
    private static T[] GetAllObjects<T>(FindType findType) where T : MonoBehaviour
    {
        switch (findType)
        {
            case FindType.SceneOnly:
                return FindObjectsOfType<T>();
            case FindType.SceneAndPrefabs:
                return Resources.FindObjectsOfTypeAll<T>();
        }

        return null;
    }
}
