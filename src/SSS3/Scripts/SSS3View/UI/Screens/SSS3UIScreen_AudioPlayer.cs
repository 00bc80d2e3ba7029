/*
 * Audio player screen with a main panel and a song-list panel. Init wires the playback buttons
 * straight to the music controls of the AudioManager singleton and opens the main panel. Each
 * LateUpdate, while the main panel is visible, it polls the AudioManager to show only the rows
 * that have content. It rewrites the song text and the play/pause icon only when their source
 * values change. Closing from the song list returns to the main panel instead of leaving the
 * screen.
 */
using DG.Tweening;
using I2.Loc;
using DrariFen.UI;
using System;
using TMPro;
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens
{
    public class SSS3UIScreen_AudioPlayer : SSS3UIScreen
    {

        // the general close button 
        public UIButton buttonClose;

        // the 2 content modes
        public enum ContentType { None, Main, Songs }
        /// <summary>
        /// Starts as None, so the first SetContent(Main) call in Init is not skipped by the
        /// equality check.
        /// </summary>
        [NonSerialized]
        public ContentType contentType = ContentType.None;
        public GameObject contentMain;
        public GameObject contentSongs;







        public TextMeshProUGUI titleSong;
        public TextMeshProUGUI titleComposer;
        public UIButton buttonPlaylist;
        public UIButton buttonPlayPrev;
        public UIButton buttonPlayNext;
        public UIButton buttonPlayPauseSwitch;
        public GameObject buttonPlayPauseSwitch_iconPlay;
        public GameObject buttonPlayPauseSwitch_iconPause;

        public GameObject rowVolumeMusic;
        public GameObject rowVolumeSFX;
        public GameObject rowVolume;
        public GameObject rowSong;
        public GameObject rowPlaylist;
        public GameObject rowButtons;








        public override string GetScreenID() { return "AudioPlayer"; }


        /// <summary>
        /// Returns the panel name, such as "Main" or "Songs".
        /// </summary>
        public override string GetSubScreenID()
        {
            return contentType.ToString();
        }


        public override void Init( SSS3UIControl _ui )
        {
            base.Init( _ui );

            buttonClose.onClick += ActionClose;

            buttonPlaylist.onClick += SetContentSongs;

            AudioManager audioManager = com.kleberswf.lib.core.Singleton<AudioManager>.Instance;
            // The delegates are bound to the music object the AudioManager holds at Init time, so
            // later button clicks keep calling that same object.
            buttonPlayPrev.onClick += audioManager.music.PlayPrev;
            buttonPlayNext.onClick += audioManager.music.PlayNext;
            buttonPlayPauseSwitch.onClick += audioManager.music.PlayPauseSwitch;

            SetContent( ContentType.Main );
        }



        /// <summary>
        /// Both the close button and the background closer arrive here. From the song list this
        /// switches back to the main panel, and from the main panel it steps back in the
        /// controller's history.
        /// </summary>
        protected override void ActionClose()
        {
            if ( contentMain.gameObject.activeSelf == false )
            {
                SetContentMain();
            }
            else
            {
                base.ActionClose();
            }
        }



        /// <summary>
        /// Ignores repeated requests. Afterwards at most one panel is active, and with None both
        /// are off.
        /// </summary>
        private void SetContent( ContentType _contentType )
        {
            if ( contentType == _contentType )
            {
                return;
            }
            contentType = _contentType;

            contentMain.gameObject.SetActive( contentType == ContentType.Main );
            contentSongs.gameObject.SetActive( contentType == ContentType.Songs );
        }

        private void SetContentMain() { SetContent( ContentType.Main ); }
        private void SetContentSongs() { SetContent( ContentType.Songs ); }





        /// <summary>
        /// Title and loading state from the last refresh. Comparing against them stops the labels
        /// being rewritten every frame.
        /// </summary>
        private string songName = "";



        protected override void LateUpdate()
        {
            base.LateUpdate();

            // activeInHierarchy is used, so the update runs only while both the panel and the
            // screen are active.
            if ( contentMain.gameObject.activeInHierarchy )
            {
                UpdateContentMain();
            }
        }


        private bool songLoading = false;
        private bool songPlayingEnabled = false;
        private void UpdateContentMain()
        {
            AudioManager audioManager = com.kleberswf.lib.core.Singleton<AudioManager>.Instance;

            bool hasMusic = audioManager.music.hasContent;
            bool hasSFX = audioManager.sfx.hasContent;
            // A song list counts only when music exists and the list is non-empty. The previous
            // and next buttons are tied to this flag.
            bool hasSongs = hasMusic && audioManager.music.songs != null && audioManager.music.songs.Count > 0;

            rowVolume.gameObject.SetActive( hasMusic || hasSFX );
            rowVolumeMusic.gameObject.SetActive( hasMusic );
            rowVolumeSFX.gameObject.SetActive( hasSFX );

            rowSong.gameObject.SetActive( hasMusic );
            rowPlaylist.gameObject.SetActive( hasSongs );

            rowButtons.gameObject.SetActive( hasMusic );
            buttonPlayPrev.gameObject.SetActive( hasSongs );
            buttonPlayNext.gameObject.SetActive( hasSongs );


            if ( hasMusic && audioManager.music.song != null )
            {
                string _songName = audioManager.music.song.title;
                bool _songLoading = !audioManager.music.loadFinished;
                // The change check uses song.title, but the labels show titleSong and
                // titleComposer. While loadFinished is false, the composer line shows the
                // localised loading text instead.
                if ( songName != _songName || songLoading != _songLoading )
                {
                    songName = _songName;
                    songLoading = _songLoading;

                    titleSong.text = audioManager.music.song.titleSong;

                    titleComposer.text = songLoading ? I2.Loc.LocalizationManager.GetTranslation( "ui/common/loading" ) : audioManager.music.song.titleComposer;
                }

                bool _songPlayingEnabled = audioManager.music.isPlayingEnabled;
                // The play icon is shown while playback is disabled, and the pause icon while it
                // is enabled.
                if ( songPlayingEnabled != _songPlayingEnabled )
                {
                    songPlayingEnabled = _songPlayingEnabled;

                    buttonPlayPauseSwitch_iconPlay.SetActive( !songPlayingEnabled );
                    buttonPlayPauseSwitch_iconPause.SetActive( songPlayingEnabled );
                }
            }
            else
            {
                titleSong.text = "";
                titleComposer.text = "";
            }
        }




    }
}
