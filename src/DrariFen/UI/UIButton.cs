/*
 * Turns Unity pointer events on a UI element into three observable boolean states (hover, pressed,
 * selected), raises a click event, plays button sounds, and recolours a list of Images or
 * TextMeshPro texts from those states in every LateUpdate. The pointer handlers write the states.
 * UpdateStatObjects reads them, optionally easing hover through a StatsTween, and passes 0–1
 * weights to every StatObject, which blends its base colour toward one or two set colours. A
 * static field records the button that last took the pointer. Subclasses override the virtual
 * handlers to gate hover and clicks, so each base handler must still work when it is called on its
 * own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

namespace DrariFen.UI{
	public class UIButton:MonoBehaviour,
	IPointerDownHandler,IPointerUpHandler,
	IPointerClickHandler,IPointerEnterHandler,IPointerExitHandler
    {
        /// <summary>
        /// Backing fields created on first access by the properties below, so any caller gets the
        /// same instance and the states are never null.
        /// </summary>
        ActionValue<bool> _over;
        ActionValue<bool> _down;
        ActionValue<bool> _sel;

        public ActionValue<bool> over
        {
            get
            {
                if (_over == null) _over = new ActionValue<bool>(false);
                return _over;
            }
        }
        public ActionValue<bool> down
        {
            get
            {
                if (_down == null) _down = new ActionValue<bool>(false);
                return _down;
            }
        }
        public ActionValue<bool> sel
        {
            get
            {
                if (_sel == null) _sel = new ActionValue<bool>(false);
                return _sel;
            }
        }
        /// <summary>
        /// Hover as a 0–1 weight: the tween's eased value when the tween is enabled, otherwise 0 or
        /// 1 straight from the hover state.
        /// </summary>
        public float overPercent{
            get{
                if(!overTween.enable){
                    if(!over.v){ return 0; }else{ return 1; }
                }else{
                    return overTween.v;
                }
            }
        }
        public bool enableOver=true;
        public bool enableSel;
        public bool enableDown;
        [HideInInspector]
        public bool selOnClick=true;
        [HideInInspector]
        public bool selOnDown=true;
        public ClickType clickType=ClickType.Click;
        [HideInInspector]
        public bool enableAudio=true;
        [HideInInspector]
        public bool enableAudioClick=true;
        [HideInInspector]
        public bool enableAudioOver=true;
        [HideInInspector]
        public bool enableAudioOut=false;
        [HideInInspector]
        public StatsTween overTween;
        [SerializeField]
        StatObject[] statObjects;
        /// <summary>
        /// Last button that took the pointer. Only the button that set it clears it, so an exit
        /// from a different button leaves it alone.
        /// </summary>
        public static UIButton overButtonInstance;
        public event System.Action onClick;

        protected virtual void LateUpdate(){
            UpdateStatObjects();
        }

        /// <summary>
        /// Each weight is 1 or 0 and is forced to 0 when its feature is off. With the hover tween
        /// on, the hover weight is the tween's value instead, and reading it also advances the
        /// tween one frame. Example: enableOver on, tween off, pointer over, selected but enableSel
        /// off gives weights (1, 0).
        /// </summary>
        public void UpdateStatObjects(){
            float vOver=enableOver&&over.v?1:0;
            float vSel=enableSel&&sel.v?1:0;
            if(enableOver&&overTween.enable){
                vOver=overTween.Frame(over);
            }
            // When neither hover nor selection is enabled the objects are left untouched and keep
            // whatever colour they last had.
            if(enableOver||enableSel){
                foreach (StatObject statObject in statObjects){
                    statObject.UpdateStats(vOver, vSel);
                }
            }
        }

		/// <summary>
		/// Clears hover and press, snaps the tween to its off end and repaints at once. LateUpdate
		/// does not run on a disabled component, so without this the stale highlight would stay
		/// until the button is re-enabled.
		/// </summary>
		protected virtual void OnDisable(){
            over.v=false;
            down.v=false;
            if(enableOver&&overTween.enable){
                overTween.GotoAndStop(false);
            }
            UpdateStatObjects();
        }

        /// <summary>
        /// Hover is rechecked at the end of the frame because the pointer may already be resting on
        /// the button when it appears, and no enter event comes in that case.
        /// </summary>
        protected virtual void OnEnable()
        {
            StartCoroutine(CheckOverCoroutine());
        }

        IEnumerator CheckOverCoroutine()
        {
            yield return new WaitForEndOfFrame();
            // Asks which UIButton is under the pointer, then sets or clears hover and the shared
            // hovered-button field to match.
            over.v=CanvasUtils.GetPointerGameObject<UIButton>()==this;
            if (over.v)
            {
                overButtonInstance = this;
            }else if(overButtonInstance == this){
                overButtonInstance = null;
            }
            UpdateStatObjects();
        }

        //================================================================//
        //  Listeners
        //================================================================//

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            if(!enableOver){ return; }
            overButtonInstance = this;
            over.v = true;
            PlayOverOutAudio();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            // Still runs with hover disabled if hover is set, so a button whose enableOver was
            // turned off while hovered still clears.
            if(!enableOver&&!over.v){ return; }
            if(overButtonInstance == this){
                overButtonInstance = null;
            }
            over.v = false;
            PlayOverOutAudio();
        }

        /// <summary>
        /// Sets down only when enableDown is on, and selects only when selOnDown is on. With
        /// ClickType.Down the click fires here on press.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if(enableDown){
                down.v = true;
            }
            if(enableSel&&selOnDown){
                sel.v = true;
            }
            if(clickType==ClickType.Down){
                ClickTrigger();
            }
        }
        
        public virtual void OnPointerUp(PointerEventData eventData)
        {
            // Release always clears down. It also clears selection when selOnDown is set, so with
            // selOnDown the selection lasts only while the button is held.
            down.v=false;
            if(selOnDown)
                sel.v=false;
        }
                
        /// <summary>
        /// With ClickType.None no click fires, either here or in the press handler.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData){
            if(clickType==ClickType.Click){
                ClickTrigger();
            }
        }

        /// <summary>
        /// Toggles selection first so onClick handlers see the new state, then notifies listeners,
        /// then plays the click sound.
        /// </summary>
        protected virtual void ClickTrigger()
        {
            if(enableSel&&selOnClick){
                sel.v = !sel.v;
            }
            if(onClick!=null){
                onClick();
            }
            OnClickAudio();
        }

        //================================================================//
        //  SFX
        //================================================================//
        void PlayOverOutAudio()
        {
            // Called after the hover state is written, so it plays the over sound on enter and the
            // out sound on exit. The out sound is off by default.
            if(enableAudio){
                if(over.v){
                    if(enableAudioOver){
                        AudioManager.Instance.sfx.Play( AudioSFX.SoundType.ButtonOver, AudioSFX.SoundPriorityButtonOver, this );
                    }
                }else{
                    if(enableAudioOut){
                        AudioManager.Instance.sfx.Play( AudioSFX.SoundType.ButtonOut, AudioSFX.SoundPriorityButtonOut, this );
                    }
                }
            }
        }

        void OnClickAudio()
        {
            if(enableAudio&&enableAudioClick){
                AudioManager.Instance.sfx.Play( AudioSFX.SoundType.ButtonClick, AudioSFX.SoundPriorityButtonClick, this );
            }
        }

        /// <summary>
        /// Re-reads each object's current colour as its base, so later blends start from a colour
        /// that was changed from outside.
        /// </summary>
        public void ResetStatBaseColors(){
            foreach (StatObject statObject in statObjects){
                statObject.ResetBaseColor();
            }
        }

        //================================================================//
        //  Subclasses
        //
        [System.Serializable]
        public class StatsTween
		{
			public bool enable;
			public EaseOne.Ease easeIn;
			public EaseOne.Ease easeOut=EaseOne.Ease.OutSine;
			public float durationIn=0.2f;
			public float durationOut=0.2f;
			/// <summary>
			/// Created on the first Frame call and bound to the ActionValue passed then. Until that
			/// call, v is 0 and GotoAndStop does nothing.
			/// </summary>
			BoolValueTween tween;
			
			public float v{
				get{
					if(!enable||tween==null)
						return 0;
					return tween.v;
				}
			}

			/// <summary>
			/// Creates the tween on first use, advances it one frame and returns its value.
			/// </summary>
			public float Frame( ActionValue<bool> statsValue){
				if(tween==null){
					tween=new BoolValueTween( statsValue, easeIn, easeOut, durationIn, durationOut);
				}
				tween.Frame();
				return tween.v;
			}

			public void GotoAndStop(bool v){
				if(tween!=null){
					tween.GotoAndStop(v);
				}
			}
		}

        [System.Serializable]
        public class StatObject
        {
            /// <summary>
            /// The target's Image, or failing that its TextMeshProUGUI, is recoloured. colorBase is
            /// the unhighlighted colour; colorStat1 and colorStat2 are the colours it blends
            /// toward.
            /// </summary>
            [SerializeField]
            [HideInInspector]
            GameObject statObject;
            [SerializeField]
            [HideInInspector]
            StatType statType;
            [SerializeField]
            [HideInInspector]
            Color colorBase;
            [SerializeField]
            [HideInInspector]
            Color colorStat1;
            [SerializeField]
            [HideInInspector]
            Color colorStat2;

            /// <summary>
            /// None keeps colorBase. The two-step types blend toward one colour and then, from that
            /// result, toward the other, so the second weight dominates.
            /// </summary>
            public enum StatType{
                None,
                OverOnly,
                SelOnly,
                OverAndSelSame,
                SelThenOver,
                OverThenSel
            }
            
            /// <summary>
            /// An Image takes priority over a text component. White is returned when the object is
            /// null or has neither.
            /// </summary>
            public static Color GetColor(GameObject statObject)
            {
                if (statObject == null) return Color.white;
                Image image = statObject.GetComponent<Image>();
                if (image != null)
                {
                    return image.color;
                }
                else
                {
                    TextMeshProUGUI t = statObject.GetComponent<TextMeshProUGUI>();
                    if (t != null)
                    {
                        return t.color;
                    }
                }
                return Color.white;
            }
            
            public static void SetColor(GameObject statObject, Color color)
            {
                Image image = statObject.GetComponent<Image>();
                if (image != null)
                {
                    image.color = color;
                }
                else
                {
                    TextMeshProUGUI t = statObject.GetComponent<TextMeshProUGUI>();
                    if (t != null)
                    {
                        t.color = color;
                    }
                }
            }

            Color GetColor(){
                return GetColor(statObject);
            }

            void SetColor(Color color){
                SetColor(statObject, color);
            }

            public void ResetBaseColor(){
                colorBase=GetColor(statObject);
            }

            /// <summary>
            /// Starts from colorBase on each call, so blends never build up across frames. Example
            /// for SelThenOver with vSel 1 and vOver 0.5: first fully colorStat1, then halfway from
            /// colorStat1 to colorStat2. OverAndSelSame uses the larger weight, so vOver 0.3 and
            /// vSel 0.8 lerps 0.8 toward colorStat1.
            /// </summary>
            public void UpdateStats(float vOver, float vSel){
                Color color=colorBase;
                switch (this.statType){
                    case StatType.OverOnly:
                        color=Color.Lerp(color, colorStat1, vOver);
                        break;
                    case StatType.SelOnly:
                        color=Color.Lerp(color, colorStat1, vSel);
                        break;
                    case StatType.OverAndSelSame:
                        float v = vOver > vSel ? vOver : vSel;
                        color=Color.Lerp(color, colorStat1, v);
                        break;
                    case StatType.SelThenOver:
                        color=Color.Lerp(color, colorStat1, vSel);
                        color=Color.Lerp(color, colorStat2, vOver);
                        break;
                    case StatType.OverThenSel:
                        color=Color.Lerp(color, colorStat2, vOver);
                        color=Color.Lerp(color, colorStat1, vSel);
                        break;
                }
                this.SetColor(color);
            }
        }

        /// <summary>
        /// Chooses when ClickTrigger fires: on release over the button, on press, or never.
        /// </summary>
        public enum ClickType{
            None,
            Click,
            Down
        }
	}
}
