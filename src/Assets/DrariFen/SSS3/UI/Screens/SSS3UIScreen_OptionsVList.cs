/*
 * Hosts two vertical-list panels, a language list and a desktop resolution list, and shows at most
 * one of them according to contentType, which GetSubScreenID also reports. Init attaches the close
 * button and initializes both lists, toggling the resolution list off and on before its Init. Only
 * SetContent sets visibility, and its early return means that a first call with None changes
 * nothing.
 */
using DrariFen.SSS3.UI.Screens.Components.OptionsVList;
using DrariFen.UI;
using SelectLanguage = DrariFen.SSS3.UI.Screens.Components.OptionsVList.SelectLanguage;
using SelectResolution = DrariFen.SSS3.UI.Screens.Components.OptionsVList.SelectResolution;

namespace DrariFen.SSS3.UI.Screens
{
    public class SSS3UIScreen_OptionsVList : SSS3UIScreen
    {
        public UIButton buttonClose;

        public enum ContentType
        {
            None,
            SelectLanguage,
            SelectDesktopResolution
        }

        /// <summary>
        /// Not serialized, so it starts at None on each instance.
        /// </summary>
        [System.NonSerialized]
        public ContentType contentType = ContentType.None;

        public SelectLanguage.LanguagesList contentSelectLanguage;
        public SelectResolution.ResolutionsList contentSelectDesktopResolution;

        public override string GetScreenID()
        {
            return "OptionsVList";
        }

        public override string GetSubScreenID()
        {
            return contentType.ToString();
        }

        public override void Init(SSS3UIControl _ui)
        {
            base.Init(_ui);
            buttonClose.onClick += ActionClose;
            contentSelectLanguage.Init(_ui);
            contentSelectDesktopResolution.gameObject.SetActive(false);

            // because we need the list to initialize
            contentSelectDesktopResolution.gameObject.SetActive(true);
            contentSelectDesktopResolution.Init(_ui);
        }

        public void SetContent(ContentType _contentType)
        {
            if (contentType == _contentType)
                return;
            contentType = _contentType;
            contentSelectLanguage.gameObject.SetActive(contentType == ContentType.SelectLanguage);
            // Each list is active only when its type matches, so None hides both.
            contentSelectDesktopResolution.gameObject.SetActive(contentType == ContentType.SelectDesktopResolution);
        }
    }
}
