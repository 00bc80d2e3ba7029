/*
 * Connects a three-step slider and an auto button to the shared TextureQuality singleton's type
 * and auto values. Awake limits the slider to whole numbers 0 to 2 and relabels the handle on
 * every value change. OnEnable subscribes to localization and singleton change events and pulls in
 * the current state, and OnDisable removes those subscriptions. While the pointer is held, the
 * slider only moves on screen; on release the chosen step is written to the singleton if it is
 * available, otherwise the slider snaps back. The auto button switches auto on, and the highlight
 * follows the auto flag.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using I2.Loc;
using com.kleberswf.lib.core;

public class OptionsUI_SliderTextureQuality : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public UI_Stats_Element buttonAuto;
    public Slider slider;
    public UI_Stats_Element sliderHandle;
    public TextMeshProUGUI T_sliderHandleText;

    /// <summary>
    /// Set between pointer down and up; UpdateFromSlider returns early while it is true, so
    /// positions passed during a drag are never committed.
    /// </summary>
    bool isDragging = false;

    void Awake()
    {
        slider.minValue = 0f;
        slider.maxValue = 2f;
        slider.wholeNumbers = true;
        slider.onValueChanged.AddListener((v) => { UpdateHandleText(); });

        buttonAuto.onClick += OnButtonAutoClick;
    }
	
    public void OnPointerDown(PointerEventData eventData)
    {
        isDragging = true;
    }
	
    public void OnPointerUp(PointerEventData eventData)
    {
        isDragging = false;
        // The flag is cleared first because UpdateFromSlider ignores the slider while it is set.
        UpdateFromSlider();
    }

    void OnEnable()
    {
        // Removing before adding leaves exactly one subscription per handler however often
        // OnEnable runs.
        LocalizationManager.OnLocalizeEvent -= UpdateHandleText;
        LocalizationManager.OnLocalizeEvent += UpdateHandleText;

        Singleton<TextureQuality>.Instance.type.change -= UpdateFromQualityType;
        Singleton<TextureQuality>.Instance.type.change += UpdateFromQualityType;
        Singleton<TextureQuality>.Instance.auto.change -= UpdateStats;
        Singleton<TextureQuality>.Instance.auto.change += UpdateStats;

        UpdateHandleText();
        UpdateFromQualityType();
        UpdateStats();
    }

    void OnDisable()
    {
        LocalizationManager.OnLocalizeEvent -= UpdateHandleText;
        Singleton<TextureQuality>.Instance.type.change -= UpdateFromQualityType;
        Singleton<TextureQuality>.Instance.auto.change -= UpdateStats;
    }

    void OnButtonAutoClick()
    {
        Singleton<TextureQuality>.Instance.auto.v = true;
    }

    void UpdateFromSlider()
    {
        if(isDragging)
            return;

        // The float is cast through int; wholeNumbers keeps it at 0, 1 or 2, so for example 1f
        // becomes Type value 1.
        TextureQuality.Type type = (TextureQuality.Type)(int)slider.value;

        if(ControlSSS3.A.CheckAvailableTextureQuality(type))
        {
            Singleton<TextureQuality>.Instance.auto.v = false;
            Singleton<TextureQuality>.Instance.type.v = (TextureQuality.Type)(int)slider.value;
        }
        else
        {
            // For an unavailable level the slider is reset to the singleton's current type, which
            // also relabels the handle through onValueChanged.
            UpdateFromQualityType();
        }
    }

    void UpdateFromQualityType()
    {
        slider.value = (int)Singleton<TextureQuality>.Instance.type.v;
    }

    void UpdateStats()
    {
        // The handle is highlighted in manual mode and the auto button in auto mode, so exactly
        // one of them is selected.
        sliderHandle.stats.sel.v = !Singleton<TextureQuality>.Instance.auto.v;
        buttonAuto.stats.sel.v = Singleton<TextureQuality>.Instance.auto.v;
    }

    void UpdateHandleText()
    {
        // Exact float comparison works because wholeNumbers keeps the value whole; any value
        // outside 0 to 2 leaves the text unchanged.
        if(slider.value == 0f)
            T_sliderHandleText.text = LocalizationManager.GetTranslation("ui/options/system/planetMapsBest");
        else
        if(slider.value == 1f)
            T_sliderHandleText.text = LocalizationManager.GetTranslation("ui/options/system/planetMapsMedium");
        else
        if(slider.value == 2f)
            T_sliderHandleText.text = LocalizationManager.GetTranslation("ui/options/system/planetMapsSmall");
    }
}
