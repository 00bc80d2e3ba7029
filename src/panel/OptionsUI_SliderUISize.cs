/*
 * Connects a slider and an auto button to the canvas scaler's manualScale value, with a scale of 1
 * treated as auto. During a drag, every slider move is written straight into manualScale, and the
 * end of the drag writes the final value again. Any change to manualScale, whether from this panel
 * or elsewhere, is pushed back into the slider position, the highlights and the percentage label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;

public class OptionsUI_SliderUISize : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public UI_Stats_Element buttonAuto;
    public Slider slider;
    public UI_Stats_Element sliderHandle;
    public TextMeshProUGUI T_sliderHandleText;

    bool dragging = false;

    void Awake()
    {
        buttonAuto.onClick += OnButtonAutoClick;
        // Only drag moves are forwarded; when UpdateFromCanvasScaler sets slider.value, dragging
        // is false, so the value is not written back in a loop.
        slider.onValueChanged.AddListener((v) => { if(dragging) ControlSSS3.A.ui.canvasScaler.manualScale.v = v; });
    }

    void OnEnable()
    {
        ControlSSS3.A.ui.canvasScaler.manualScale.change -= UpdateFromCanvasScaler;
        ControlSSS3.A.ui.canvasScaler.manualScale.change += UpdateFromCanvasScaler;

        UpdateFromCanvasScaler();
    }

    void OnDisable()
    {
        ControlSSS3.A.ui.canvasScaler.manualScale.change -= UpdateFromCanvasScaler;
    }

    void OnButtonAutoClick()
    {
        // A scale of 1 counts as auto, which UpdateStats uses to pick the highlight.
        ControlSSS3.A.ui.canvasScaler.manualScale.v = 1f;
    }

    void UpdateFromCanvasScaler()
    {
        slider.value = ControlSSS3.A.ui.canvasScaler.manualScale.v;
        UpdateStats();
        UpdateHandleText();
    }

    void UpdateStats()
    {
        sliderHandle.stats.sel.v = ControlSSS3.A.ui.canvasScaler.manualScale.v != 1f;
        buttonAuto.stats.sel.v = ControlSSS3.A.ui.canvasScaler.manualScale.v == 1f;
    }

    void UpdateHandleText()
    {
        // Converts the scale to a percent: 0.85 becomes 85 and shows as "85%", and D2 pads to two
        // digits, so 0.05 shows as "05%".
        T_sliderHandleText.text = Mathf.RoundToInt(ControlSSS3.A.ui.canvasScaler.manualScale.v * 100f).ToString("D2") + "%";
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragging = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        dragging = false;
        ControlSSS3.A.ui.canvasScaler.manualScale.v = slider.value;
    }
}
