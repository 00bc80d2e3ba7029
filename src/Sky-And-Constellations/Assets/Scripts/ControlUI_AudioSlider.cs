/*
 * Binds a UI Slider to music volume, SFX volume or song progress on the AudioManager singleton in
 * both directions. LateUpdate copies the manager's value into the slider unless a drag is in
 * progress. Slider changes are written back on every change (OnDrag) or only on pointer up
 * (OnDragFinish). freezeSlider stops the copy into the slider from being written straight back.
 * For the volume types, mute shows as 0 on the slider, and releasing the slider at 0 mutes while
 * keeping the volume the drag started from.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using com.kleberswf.lib.core;

/// <summary>
/// The Slider is fetched in Awake and used by every method.
/// </summary>
[RequireComponent(typeof(Slider))]
public class ControlUI_AudioSlider : MonoBehaviour, IPointerUpHandler, IPointerDownHandler {

    Slider slider;

    /// <summary>
    /// Each button toggles mute through ActionMute; they are subscribed only for the two volume
    /// types.
    /// </summary>
    public UI_Stats_Element[] buttonMute;
    public GameObject buttonMute_iconOn;
    public GameObject buttonMute_iconOff;


    /// <summary>
    /// ActionType picks when slider changes reach the manager; OptionsType picks which value is
    /// bound.
    /// </summary>
    public enum ActionType {OnDrag, OnDragFinish }//ondrag (change while draging), ondrag finish (change only when pointer up)
    public enum OptionsType { VolumeMusic, VolumeSFX, SongProgress }
    public ActionType actionType = ActionType.OnDrag;
    public OptionsType optionsType = OptionsType.VolumeMusic;

    
    /// <summary>
    /// Last non-zero volume seen at pointer down, restored when the slider is released at 0.
    /// </summary>
    float volumeOnDragStart;

    void Awake() {
        slider = GetComponent<Slider>();
        slider.onValueChanged.AddListener(onValueChanged);
        if (optionsType == OptionsType.VolumeMusic || optionsType == OptionsType.VolumeSFX)
            foreach (var b in buttonMute)
                b.onClick += ActionMute;
    }


    /// <summary>
    /// True between pointer down and up; it keeps LateUpdate from overwriting the slider mid-drag.
    /// </summary>
    bool isDragging;

    /// <summary>
    /// For volume types this records the current volume (if non-zero) and unmutes, so dragging
    /// starts from an audible state.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) {
        if (optionsType == OptionsType.VolumeMusic || optionsType == OptionsType.VolumeSFX) {
            var Audio = Singleton<AudioManager>.Instance;
            switch (optionsType) {
                case OptionsType.VolumeMusic:
                    if (Audio.music.volume != 0)
                        volumeOnDragStart = Audio.music.volume;
                    Audio.music.mute = false;
                    break;
                case OptionsType.VolumeSFX:
                    if (Audio.sfx.volume != 0)
                        volumeOnDragStart = Audio.sfx.volume;
                    Audio.sfx.mute = false;
                    break;
            }
        }



        isDragging = true;

        // Marks the first child UI_Stats_Element as selected while pressed; OnPointerUp clears it.
        var bt = GetComponentInChildren<UI_Stats_Element>();
        if (bt != null)
            bt.stats.sel.v = true;
    }

    public void OnPointerUp(PointerEventData eventData) {
        isDragging = false;


        var bt = GetComponentInChildren<UI_Stats_Element>();
        if (bt != null)
            bt.stats.sel.v = false;


        // In OnDragFinish mode this is the only point where the slider value is applied.
        if (actionType == ActionType.OnDragFinish)
            UpdateFromSlider();

        if (optionsType == OptionsType.VolumeMusic || optionsType == OptionsType.VolumeSFX) {
            // Releasing at 0 restores the start volume and mutes instead of storing a volume of 0.
            // Example: volume 0.6, drag to 0, release; volume becomes 0.6 again with mute on, the
            // slider shows 0, and unmuting brings back 0.6.
            if (slider.value == 0) {
                var Audio = Singleton<AudioManager>.Instance;
                switch (optionsType) {
                    case OptionsType.VolumeMusic:
                        Audio.music.volume = volumeOnDragStart;
                        Audio.music.mute = true;
                        break;
                    case OptionsType.VolumeSFX:
                        Audio.sfx.volume = volumeOnDragStart;
                        Audio.sfx.mute = true;
                        break;
                }
            }
        }




        
    }

    bool freezeSlider;

    /// <summary>
    /// Slider listener; ignored while UpdateFromAudioManager is setting the value.
    /// </summary>
    void onValueChanged(float v) {
        if (freezeSlider)
            return;
        if (actionType == ActionType.OnDrag)
            UpdateFromSlider();
    }



    /// <summary>
    /// Flips the mute flag for the bound channel; for SongProgress it does nothing.
    /// </summary>
    void ActionMute() {
        var Audio = Singleton<AudioManager>.Instance;
        switch (optionsType) {
            case OptionsType.VolumeMusic:
                Audio.music.mute = !Audio.music.mute;
                break;
            case OptionsType.VolumeSFX:
                Audio.sfx.mute = !Audio.sfx.mute;
                break;
        }
    }

    void OnEnable() {
        UpdateFromAudioManager();
    }

    /// <summary>
    /// Pulls the manager's state every frame so outside changes show on the slider and mute icon.
    /// </summary>
    void LateUpdate() {

        if (!isDragging)
            UpdateFromAudioManager();

        if (optionsType == OptionsType.VolumeMusic || optionsType == OptionsType.VolumeSFX)
            UpdateMuteIcon();
    }

    /// <summary>
    /// Shows the off icon when the channel is muted or its volume is exactly 0.
    /// </summary>
    void UpdateMuteIcon() {
        var Audio = Singleton<AudioManager>.Instance;
        bool mute = false;
        switch (optionsType) {
            case OptionsType.VolumeMusic:
                mute = Audio.music.mute || Audio.music.volume == 0;
                break;
            case OptionsType.VolumeSFX:
                mute = Audio.sfx.mute || Audio.sfx.volume == 0;
                break;
        }
        buttonMute_iconOn.SetActive(!mute);
        buttonMute_iconOff.SetActive(mute);
    }

    /// <summary>
    /// Writes the slider value to the bound property on the AudioManager.
    /// </summary>
    void UpdateFromSlider() {
        var Audio = Singleton<AudioManager>.Instance;
        switch (optionsType) {
            case OptionsType.VolumeMusic:
                Audio.music.volume = slider.value;
                break;
            case OptionsType.VolumeSFX:
                Audio.sfx.volume = slider.value;
                break;
            case OptionsType.SongProgress:
                Audio.music.songProgress = slider.value;
                break;
        }
    }
    /// <summary>
    /// Setting slider.value raises onValueChanged; the freeze flag makes that callback return so
    /// the value is not written back.
    /// </summary>
    void UpdateFromAudioManager() {
        freezeSlider = true;
        var Audio = Singleton<AudioManager>.Instance;
        switch (optionsType) {
            case OptionsType.VolumeMusic:
                slider.value = Audio.music.mute ? 0 : Audio.music.volume;
                break;
            case OptionsType.VolumeSFX:
                slider.value = Audio.sfx.mute ? 0 : Audio.sfx.volume;
                break;
            case OptionsType.SongProgress:
                slider.value = Audio.music.songProgress;
                break;
        }
        freezeSlider = false;

    }
    


}
