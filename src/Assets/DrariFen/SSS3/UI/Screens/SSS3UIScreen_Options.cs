/*
 * Runs the options screen: its buttons switch between two content panels inside one scroll view,
 * open the geo screen, ask to quit through the exit popup, or close. The contentType field is the
 * shared state. SetContent is the only place it changes, and it keeps panel visibility, the scroll
 * view's content rect and the two tab buttons' selected flags in step with it. Handlers are
 * attached in Init, and Init's SetContent call is what first shows a panel, because contentType
 * starts as None.
 */
using com.kleberswf.lib.core;
using DrariFen.SSS3.UI.Screens.Components.Options;
using DrariFen.UI;
using UnityEngine;
using UnityEngine.UI;

namespace DrariFen.SSS3.UI.Screens
{
    public class SSS3UIScreen_Options : SSS3UIScreen
    {
        public UIButton buttonViewSettings;
        public UIButton buttonSystemSettings;
        public UIButton buttonGeoLocation;
        public UIButton buttonQuit;
        public UIButton buttonOK;

        public enum ContentType
        {
            None,
            ViewSettings,
            SystemSettings
        }

        /// <summary>
        /// Not serialized, so each instance starts at None, and the first SetContent call with a
        /// real type passes the early-return check.
        /// </summary>
        [System.NonSerialized]
        public ContentType contentType = ContentType.None;

        public ScrollRect scrollRect;
        public ViewSettings contentViewSettings;
        public SystemSettings contentSystemSettings;

        public override string GetScreenID()
        {
            return "Options";
        }

        public override string GetSubScreenID()
        {
            return contentType.ToString();
        }

        public override void Init(SSS3UIControl _ui)
        {
            base.Init(_ui);
            buttonViewSettings.onClick += ActionContentViewSettings;
            buttonSystemSettings.onClick += ActionContentSystemSettings;
            buttonGeoLocation.onClick += ActionGeoLocation;
            buttonQuit.onClick += ActionQuitApplication;
            buttonOK.onClick += ActionClose;
            SetContent(ContentType.ViewSettings);
            // Hidden first, then shown again only when the ProjectSwitcher singleton allows exit;
            // ActionQuitApplication checks the same flag again before opening the popup.
            buttonQuit.gameObject.SetActive(false);
            if (!Singleton<ProjectSwitcher>.Instance.disableExit)
            {
                buttonQuit.gameObject.SetActive(true);
            }
            contentSystemSettings.Init(_ui);
            contentViewSettings.Init(_ui);
        }

        public void ActionContentViewSettings()
        {
            SetContent(ContentType.ViewSettings);
        }

        public void ActionContentSystemSettings()
        {
            SetContent(ContentType.SystemSettings);
        }

        public void ActionGeoLocation()
        {
            ui.SetScreen(ui.geo);
        }

        public void ActionQuitApplication()
        {
            if (!Singleton<ProjectSwitcher>.Instance.disableExit)
            {
                ui.SetPopup(SSS3UIScreen_Popup.Preset.ExitApp);
            }
        }

        public void SetContent(ContentType _contentType)
        {
            // Choosing the tab that is already shown does nothing, so panel state is rebuilt only
            // on a real change.
            if (contentType == _contentType)
                return;
            contentType = _contentType;
            GameObject go = null;
            switch (contentType)
            {
                case ContentType.ViewSettings:
                    go = contentViewSettings.gameObject;
                    break;

                case ContentType.SystemSettings:
                    go = contentSystemSettings.gameObject;
                    break;
            }
            contentViewSettings.gameObject.SetActive(contentType == ContentType.ViewSettings);
            contentSystemSettings.gameObject.SetActive(contentType == ContentType.SystemSettings);
            scrollRect.content = go.GetComponent<RectTransform>();
            buttonViewSettings.sel.v = (contentType == ContentType.ViewSettings);
            buttonSystemSettings.sel.v = (contentType == ContentType.SystemSettings);
        }
    }
}
