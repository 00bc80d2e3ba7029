/*
 * Shows a loading label while any caller holds it. Each Show adds an owner object and each Hide
 * removes one. After either call, the object is active only when at least one owner remains. The
 * latest accepted Show sets the text source, either a localization key or manual text, and the
 * layout. While enabled, the label re-translates on language change.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class UILoadingTopic : MonoBehaviour { 
    
    public TextMeshProUGUI topic;
    public UnityEngine.UI.Image image;
    List<object> objs = new List<object>();

    string pathLocalized;
    string textManual;

    public enum PositionType {Center, OnBottom}
    public PositionType positionType;

    public void Show (object obj, PositionType _positionType = PositionType.Center) {
        Show (obj, "", "ui/common/loading", _positionType);
    }
    
    public void ShowLocalized (object obj, string _pathLocalized = null, PositionType _positionType = PositionType.Center) {
        Show (obj, "", _pathLocalized, _positionType);
    }
    
    public void ShowManual (object obj, string _text = null, PositionType _positionType = PositionType.Center) {
        Show (obj, _text, "", _positionType);
    }

    void Show (object obj,string _textManual, string _pathLocalized, PositionType _positionType) {
        // An owner already present is ignored, so its text and position are not replaced.
        if (objs.IndexOf(obj) != -1)
            return;
        objs.Add(obj);

        textManual = _textManual;
        pathLocalized = _pathLocalized;
        positionType = _positionType;

        UpdateShow();
    }

    public void Hide (object obj) {
        // Hiding an unknown owner still refreshes visibility.
        if (objs.IndexOf(obj) != -1)
            objs.Remove(obj);
        UpdateShow();
    }

    void UpdateShow () {
        bool show = objs.Count > 0;
        if (show) {
            UpdateText();
            UpdatePositionType();
        }
        // Activating runs OnEnable, which subscribes to language changes and sets the text once
        // more.
        gameObject.SetActive(show);
    }

    void OnEnable () {
        I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateText;
        I2.Loc.LocalizationManager.OnLocalizeEvent += UpdateText;
        UpdateText();
    }

    void OnDisable () {
        I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateText;
    }
    
    void UpdateText () {
        // A localization key wins. With no key the manual text is shown, so ShowLocalized with a
        // null key shows empty text.
        topic.text = !string.IsNullOrEmpty(pathLocalized) ? I2.Loc.LocalizationManager.GetTranslation(pathLocalized) : textManual;
    }

    void UpdatePositionType () {
        switch (positionType) {
        case PositionType.Center:
            var rC = topic.GetComponent<RectTransform>();
            rC.anchorMax = new Vector2(0.5f, 0.5f);
            rC.anchorMin = new Vector2(0.5f, 0.5f);
            rC.pivot = new Vector2(0.5f, 0.5f);
            rC.offsetMin = Vector2.zero;
            rC.offsetMax = Vector2.zero;
            break;

        case PositionType.OnBottom:
            var rB = topic.GetComponent<RectTransform>();
            // The label spans 15% to 85% of the parent height at the horizontal center, pivoted at
            // its bottom.
            rB.anchorMax = new Vector2(0.5f, 0.85f);
            rB.anchorMin = new Vector2(0.5f, 0.15f);
            rB.pivot = new Vector2(0.5f, 0);
            rB.offsetMin = Vector2.zero;
            rB.offsetMax = Vector2.zero;
            break;
        }
    }
}
