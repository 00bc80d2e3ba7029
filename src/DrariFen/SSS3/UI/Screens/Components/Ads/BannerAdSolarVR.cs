/*
 * Banner ad that cycles through a set of title children, sliding the next one up into place every
 * few seconds, and that closes the screen when clicked with no link. AnimatedTitlesList holds the
 * title state: Reset picks or re-shows a title, Frame advances the countdown and the eased slide
 * each LateUpdate, and UpdateTopicsPosition places the outgoing and incoming titles by their
 * anchors. The banner calls Reset on Init and on each enable.
 */
namespace DrariFen.SSS3.UI.Screens.Components.Ads
{
    using DrariFen.SSS3.UI.Screens.Components.Ads;
    using UnityEngine;
    using UnityEngine.UI;

    public class BannerAdSolarVR : BannerAdCustom
    {
        [System.Serializable]
        public class AnimatedTitlesList
        {
            /// <summary>
            /// keyPrev is the title sliding out and keyAct the title shown or sliding in, with -1
            /// meaning none. keyProgress runs eased from 0 to 1 during a switch, and 1 means no
            /// switch is running.
            /// </summary>
            private int keyPrev = -1;
            private int keyAct = -1;
            private float keyProgress = 1f;
            /// <summary>
            /// Seconds left until the next switch starts. It stays NaN until ShowTitle runs, and
            /// because NaN minus anything is NaN and NaN &lt; 0 is false, Frame never starts a
            /// switch before that.
            /// </summary>
            private float switchInTime = float.NaN;

            public RectTransform parent;
            public float switchDuration = 1f;
            public float switchPeriod = 5f;
            public EaseOne.Ease switchEase = EaseOne.Ease.OutSine;

            private bool initDone = false;
            private void Init()
            {
                if (initDone) return;
                initDone = true;

                // The first title is picked at random among the parent's children.
                ShowTitle(Random.Range(0, parent.childCount));
            }

            /// <summary>
            /// Set that banner type was changed
            /// </summary>
            public void Reset()
            {
                // The first Reset only runs Init. Later calls re-show the current title, which
                // cancels a running slide and restarts the period countdown.
                if (!initDone)
                {
                    Init();
                    return;
                }

                ShowTitle(keyAct);
            }

            public void Frame()
            {
                //change titles
                if (keyProgress < 1f)
                {
                    EaseOne.Func func = EaseOne.GetFunc(switchEase);
                    EaseOne.Func funcInv = EaseOne.GetFuncInv(switchEase);

                    // The eased progress is mapped back to linear time so that a fixed step per
                    // second can be added. For example, with switchDuration 1 and 0.1 s frames, t
                    // grows by 0.1 per frame and the slide takes about ten frames.
                    float t = funcInv(keyProgress);

                    t += Time.deltaTime / switchDuration;
                    t = Mathf.Clamp01(t);
                    keyProgress = func(t);
                    UpdateTopicsPosition();

                    // The countdown is held at the full period during a slide, so the next switch
                    // comes switchPeriod seconds after this one ends.
                    switchInTime = switchPeriod; //set for next tween
                }
                else
                {
                    switchInTime -= Time.deltaTime;
                    if (switchInTime < 0f)
                    {
                        //start tween
                        switchInTime = switchPeriod;
                        keyPrev = keyAct;
                        keyAct++;
                        // Titles advance in child order and wrap: with three children, key 2 moves
                        // to 0.
                        if (keyAct >= parent.childCount) keyAct = 0;
                        keyProgress = 0f;
                    }
                }
            }

            public void ShowTitle(int key)
            {
                keyPrev = -1;
                keyAct = key;
                keyProgress = 1f;
                switchInTime = switchPeriod; //set for next tween

                UpdateTopicsPosition();
            }

            //set -in -out animation that every child have own local page
            private void UpdateTopicsPosition()
            {
                if (keyAct != -1)
                {
                    RectTransform rectChild = parent.GetChild(keyAct).GetComponent<RectTransform>();
                    // The incoming title's vertical anchors go from -1..0 at progress 0, one page
                    // below the parent, to 0..1 at progress 1, filling it.
                    rectChild.anchorMin = new Vector2(0f, -1f + keyProgress);
                    rectChild.anchorMax = new Vector2(1f, 0f + keyProgress);
                }
                if (keyPrev != -1)
                {
                    RectTransform rectChild = parent.GetChild(keyPrev).GetComponent<RectTransform>();
                    // The outgoing title moves from 0..1 up to 1..2, one page above, so both
                    // titles slide upward together.
                    rectChild.anchorMin = new Vector2(0f, 0f + keyProgress);
                    rectChild.anchorMax = new Vector2(1f, 1f + keyProgress);
                }

                for (int ci = 0; ci < parent.childCount; ci++)
                {
                    // Only the outgoing and incoming titles stay active, and every other child is
                    // hidden.
                    parent.GetChild(ci).gameObject.SetActive(ci == keyPrev || ci == keyAct);
                }
            }
        }

        public AnimatedTitlesList animatedTitlesList = new AnimatedTitlesList();

        public Image imageGooglePlay;
        public Image imageITunes;

        public override void Init(SSS3UIControl _ui)
        {
            base.Init(_ui);

            // Reset runs here and in OnEnable: the first call picks a random title, and later
            // calls snap back to the current one.
            animatedTitlesList.Reset();
        }

        /// <summary>
        /// UpdateLink runs first so that the empty check sees its result. With no link, the screen
        /// is closed instead of passing the action to the base class.
        /// </summary>
        protected override void BannerAction()
        {
            //store link
            UpdateLink();

            //check have some action
            if (string.IsNullOrEmpty(targetURL))
            {
                ui.SetScreenBack(); //set always back to close this screen
                return;
            }

            //send action
            base.BannerAction();
        }

        /// <summary>
        /// Clears targetURL and hides both store badge images. BannerAction and IsBannerValid both
        /// call it before they read the link state.
        /// </summary>
        public void UpdateLink()
        {
            //set done not found with link
            targetURL = "";
            imageGooglePlay.gameObject.SetActive(false);
            imageITunes.gameObject.SetActive(false);
        }

        public override bool IsBannerValid()
        {
            UpdateLink();
            return base.IsBannerValid();
        }

        private void OnEnable()
        {
            animatedTitlesList.Reset();
        }

        private void LateUpdate()
        {
            // Titles advance once per frame in LateUpdate, after the regular Update calls.
            animatedTitlesList.Frame();
        }
    }
}
