/*
 * Two-way binding between a UI slider and the AudioManager singleton, for music volume,
 * sound-effect volume or song progress. Pointer events push the slider value into the manager,
 * depending on actionType. LateUpdate pulls the manager value back into the slider whenever no
 * drag is in progress, so changes made elsewhere show up. For the two volume options, a mute
 * button toggles the channel's mute flag and two icons show whether the channel is silent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.AudioPlayer {
[RequireComponent(typeof(Slider))]
public class AudioSlider : UISliderAddon {
    public enum ActionType {
        OnDrag,
        OnDragFinish,
    }

    public enum OptionsType {
        VolumeMusic,
        VolumeSFX,
        SongProgress,
    }

    public UIButton buttonMute;
    public GameObject buttonMute_iconOn;
    public GameObject buttonMute_iconOff;

    /// <summary>
    /// With OnDrag, the manager is updated on press, while dragging and on release; with
    /// OnDragFinish, it is updated only on release.
    /// </summary>
    public ActionType actionType;
    public OptionsType optionsType;

    private bool initDone;
    /// <summary>
    /// Runs lazily from LateUpdate; initDone keeps the mute handler from being subscribed more than
    /// once.
    /// </summary>
    private void Init() {
        if (initDone) {
            return;
        }
        initDone = true;

        if (optionsType == OptionsType.VolumeMusic || optionsType == OptionsType.VolumeSFX)
            buttonMute.onClick += ActionMute;
    }

    public override void OnDrag(PointerEventData eventData) {
        base.OnDrag(eventData);
        if (actionType == ActionType.OnDrag) {
            UpdateFromSlider();
        }
    }

    public override void OnPointerDown(PointerEventData eventData) {
        base.OnPointerDown(eventData);
        if (actionType == ActionType.OnDrag) {
            UpdateFromSlider();
        }
    }

    public override void OnPointerUp(PointerEventData eventData) {
        base.OnPointerUp(eventData);
        if (actionType == ActionType.OnDrag || actionType == ActionType.OnDragFinish) {
            UpdateFromSlider();
        }
    }

    /// <summary>
    /// Skipping the pull while dragging stops the manager's value from overwriting the handle under
    /// the pointer.
    /// </summary>
    void LateUpdate() {
        Init();

        if (!dragging) {
            UpdateFromAudioManager();
        }

        if (optionsType == OptionsType.VolumeMusic || optionsType == OptionsType.VolumeSFX)
            UpdateMuteIcon();
    }

    /// <summary>
    /// Unmuting a channel whose volume is 0 raises the volume to 1, so the unmute is actually
    /// audible.
    /// </summary>
    private void ActionMute() {
        AudioManager am = com.kleberswf.lib.core.Singleton<AudioManager>.Instance;
        if (optionsType == OptionsType.VolumeMusic) {
            am.music.mute = !am.music.mute;

            if (!am.music.mute && am.music.volume == 0) {
                am.music.volume = 1;
            }
        }
        else if (optionsType == OptionsType.VolumeSFX) {
            am.sfx.mute = !am.sfx.mute;

            if (!am.sfx.mute && am.sfx.volume == 0) {
                am.sfx.volume = 1;
            }
        }
    }

    /// <summary>
    /// Either the mute flag or a volume of exactly 0 shows the off icon.
    /// </summary>
    private void UpdateMuteIcon() {
        AudioManager am = com.kleberswf.lib.core.Singleton<AudioManager>.Instance;
        bool isMute = false;
        if (optionsType == OptionsType.VolumeMusic) {
            isMute = (am.music.mute || am.music.volume == 0);
        }
        else if (optionsType == OptionsType.VolumeSFX) {
            isMute = (am.sfx.mute || am.sfx.volume == 0);
        }
        buttonMute_iconOn.SetActive(!isMute);
        buttonMute_iconOff.SetActive(isMute);
    }

    /// <summary>
    /// Any positive slider value clears mute, so dragging up from 0 unmutes the channel. Dragging
    /// down to 0 only sets the volume to 0 and leaves the mute flag as it was.
    /// </summary>
    void UpdateFromSlider() {
        AudioManager am = com.kleberswf.lib.core.Singleton<AudioManager>.Instance;
        if (optionsType == OptionsType.VolumeMusic) {
            if (slider.value > 0) {
                am.music.mute = false;
            }
            am.music.volume = slider.value;
        }
        else if (optionsType == OptionsType.VolumeSFX) {
            if (slider.value > 0) {
                am.sfx.mute = false;
            }
            am.sfx.volume = slider.value;
        }
        else if (optionsType == OptionsType.SongProgress) {
            am.music.songProgress = slider.value;
        }
    }

    /// <summary>
    /// A muted channel reads 0 on the slider while its stored volume is kept. For example, a
    /// channel muted at 0.7 shows 0, and unmuting it brings 0.7 back.
    /// </summary>
    void UpdateFromAudioManager() {
        AudioManager am = com.kleberswf.lib.core.Singleton<AudioManager>.Instance;
        if (optionsType == OptionsType.VolumeMusic) {
            slider.value = am.music.mute ? 0 : am.music.volume;
        }
        else if (optionsType == OptionsType.VolumeSFX) {
            slider.value = am.sfx.mute ? 0 : am.sfx.volume;
        }
        else if (optionsType == OptionsType.SongProgress) {
            slider.value = am.music.songProgress;
        }
    }


}
}
