/*
 * Fills a scroll list with alternating topic headings and body paragraphs for one target, looked
 * up by integer key through two virtual lookups that subclasses override. SetTarget stores the
 * target, resets the remembered language code and calls UpdateContent; OnEnable and LateUpdate
 * call it too. UpdateContent rebuilds only when the component is active and the current
 * localization language differs from the one last built. Because the base lookups log an error and
 * return false, the base class on its own shows nothing and every target fails CheckTargetValid.
 */
using kleberswf.pooler;
using DrariFen.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DrariFen.SSS3.UI.Screens.Components.SceneView.PlanetMenuAddons
{
    public class DictionaryTopicsAndTextsInstancer : ItemsListInstancerMulti<TextMeshProUGUI>
    {
        //##### EDITOR

        public TextMeshProUGUI prefabTopic;
        public TextMeshProUGUI prefabText;

        //##### TARGET DATA

        ScrollRect _scrollRect;

        protected Element.Target target = new Element.Target();
        protected string targetID;

        //##### PRIVATES

        string localizedLang;

        //##################################

        ScrollRect scrollRect
        {
            get
            {
                // Unity's null check also treats a destroyed ScrollRect as null, so the parent
                // search runs again on the next access.
                if (_scrollRect == null)
                {
                    _scrollRect = GetComponentInParent<ScrollRect>();
                }
                return _scrollRect;
            }
        }

        //##################################

        public void SetTarget(Element.Target _target)
        {
            // The same target leaves the list as it is, so repeated calls with one selection cost
            // nothing.
            if (target.EqualsCountingWithCreatedGroupChild(_target))
            {
                return;
            }
            target.CopyFrom(_target);

            target.ConvertElementToElementGroupIfPossible();
            // An invalid target is only logged; the assignment and rebuild below still run.
            if (!CheckTargetValid(target))
            {
                Debug.LogError("setting invalid target for DictionaryTopicsAndTextsInstancer");
            }
            targetID = target.GetID();
            // Clearing the remembered language forces UpdateContent to rebuild for the new target.
            // If the object is inactive now, the empty value stays and OnEnable does the rebuild
            // later.
            localizedLang = "";
            UpdateContent();
        }

        //##################################

        void LateUpdate()
        {
            // Runs every frame, but UpdateContent returns at once unless the language code
            // changed, so a language switch rebuilds the list on its next frame.
            UpdateContent();
        }

        void OnEnable()
        {
            UpdateContent();
        }

        //##################################

        public bool CheckTargetValid(Element.Target target)
        {
            string textValue;
            // Key 0 must have body text for the target to count as valid; the topic lookup is not
            // consulted.
            return TryAndGetLocalizedText(target.GetID(), 0, out textValue);
        }

        //##################################

        protected virtual bool TryAndGetLocalizedTopic(string targetID, int key, out string topic)
        {
            Debug.LogError("function TryAndGetLocalizedTopic() must be overrided");
            topic = "";
            return false;
        }

        protected virtual bool TryAndGetLocalizedText(string targetID, int key, out string text)
        {
            Debug.LogError("function TryAndGetLocalizedText() must be overrided");
            text = "";
            return false;
        }

        //##################################

        void UpdateContent()
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            // SetTarget empties this value, so a new target rebuilds even when the language is
            // unchanged.
            if (localizedLang == I2.Loc.LocalizationManager.CurrentLanguageCode)
            {
                return;
            }
            localizedLang = I2.Loc.LocalizationManager.CurrentLanguageCode;

            ClearItems();

            //##################################

            int maxIter = 50; //save in case of infinity loop
            // Keys are read from 0 upward until both lookups fail for the same key, with at most
            // 50 keys read.
            for (int i = 0; i < maxIter; ++i)
            {
                string topicText = "";
                string bodyText = "";

                bool isTopicTextSuccess = TryAndGetLocalizedTopic(targetID, i, out topicText);
                bool isBodyTextSuccess = TryAndGetLocalizedText(targetID, i, out bodyText);

                // Only a key where both lookups fail ends the list; a key with one lookup failing,
                // or with empty text, is skipped and the loop goes on.
                if (!isTopicTextSuccess && !isBodyTextSuccess)
                {
                    break; //end of row texts
                }

                // The topic at key 0 is never added, so the first entry shown is the key-0 body
                // text without a heading.
                if (isTopicTextSuccess && !string.IsNullOrEmpty(topicText) && i > 0)
                {
                    TextMeshProUGUI textAdded = AddItem(prefabTopic);
                    textAdded.text = topicText;
                }

                if (isBodyTextSuccess && !string.IsNullOrEmpty(bodyText))
                {
                    TextMeshProUGUI textAdded = AddItem(prefabText);
                    textAdded.text = bodyText;
                }
            }

            // scroll to top
            if (scrollRect != null)
            {
                // 1 is the top of a vertical ScrollRect, so each rebuild starts the reader at the
                // first entry.
                scrollRect.verticalNormalizedPosition = 1f;
            }
        }
    }
}
