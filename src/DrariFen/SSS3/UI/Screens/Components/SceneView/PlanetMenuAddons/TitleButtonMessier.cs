/*
 * Shows the Messier catalogue title for a deep-sky target: a capitalized type label, the Messier
 * number, and the common name when one exists. SetTarget stores the target and forces a refresh,
 * and LateUpdate rebuilds the texts only when the localization language changes.
 */
using DrariFen.DeepSpace;
using DrariFen.SSS3.UI.Screens.Components.PlanetMenu;
using DrariFen.UI;
using TMPro;
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens.Components.SceneView.PlanetMenuAddons
{
    public class TitleButtonMessier : MonoBehaviour
    {
        public UIButton buttonLeft;
        public UIButton buttonRight;
        public UIButton buttonCenter;

        public TextMeshProUGUI topicMessierName;
        public TextMeshProUGUI topicMessierID;
        public TextMeshProUGUI topicDSOName;

        Element.Target target = new Element.Target();

        string localizedLang;

        //##################################

        public void SetTarget(Element.Target _target)
        {
            // The same target keeps the current texts.
            if (target.EqualsCountingWithCreatedGroupChild(_target))
            {
                return;
            }

            target.CopyFrom(_target);
            Element element = target.GetElementOrCreatedGroupKeyElement();
            if (element == null || element.dso == null || element.dso.messier == null)
            {
                // A target that is not a Messier object is only logged; UpdateLanguage then hides
                // the number and name fields.
                Debug.LogError("setting target to TitleButtonMessier which is not valid");
            }

            // Clearing the remembered language makes UpdateLanguage rebuild for the new target
            // even when the language is unchanged.
            localizedLang = "";
            UpdateLanguage();
        }

        //##################################

        void LateUpdate()
        {
            UpdateLanguage();
        }

        void UpdateLanguage()
        {
            if (localizedLang == I2.Loc.LocalizationManager.CurrentLanguageCode)
            {
                return;
            }
            localizedLang = I2.Loc.LocalizationManager.CurrentLanguageCode;

            Element element = target.GetElementOrCreatedGroupKeyElement();
            if (element == null || element.dso == null || element.dso.messier == null)
            {
                // topicMessierName is not touched here, so it keeps whatever text it had before.
                topicMessierID.gameObject.SetActive(false);
                topicDSOName.gameObject.SetActive(false);
                return;
            }

            MessierObject messier = element.dso.messier;

            //##################################

            string commonName = messier.GetLocalizedCommonName();

            string typeText = I2.Loc.LocalizationManager.GetTranslation("objects/types/messierId");
            // Capitalizes the first character of the translated label; the translation must not be
            // empty, because its first character is read.
            typeText = char.ToUpper(typeText[0]) + typeText.Substring(1);

            topicMessierName.text = typeText;
            topicMessierID.text = messier.messierID.ToString();
            topicMessierID.gameObject.SetActive(true);

            //##################################

            if (!string.IsNullOrEmpty(commonName))
            {
                topicDSOName.text = commonName;
                topicDSOName.gameObject.SetActive(true);
            }
            else
            {
                topicDSOName.gameObject.SetActive(false);
            }
        }
    }
}
