using com.kleberswf.lib.core;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.SceneView
{
    // The top right buttons of the scene view: the logo opens the main menu, the audio button the audio player
    // (shown only when there is music or sound to play).
    public class TRButtons : UITweenScreen
    {
        SSS3UIControl ui;

        public UIButton buttonMainMenu;
        public UIButton buttonAudio;

        public void Init(SSS3UIControl _ui)
        {
            ui = _ui;
            InitTweenScreen();
            buttonMainMenu.onClick += ClickMainMenu;
            buttonAudio.onClick += ClickAudio;
        }

        protected override void LateUpdate()
        {
            AudioManager audioManager = Singleton<AudioManager>.Instance;
            buttonAudio.gameObject.SetActive(audioManager.music.hasContent || audioManager.sfx.hasContent);
            base.LateUpdate();
        }

        void ClickMainMenu()
        {
            ui.SetScreen(ui.mainMenu);
        }

        void ClickAudio()
        {
            ui.SetScreen(ui.audioPlayer);
        }
    }
}
