/*
 * A view-menu button whose label is a localized string chosen by its Type. The translation is
 * split into lines and one part is shrunk. The label is rebuilt on every enable and whenever the
 * localization event fires while the button is enabled.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class ControlUI_ViewSelectBaseButton : TechUI_ButtonHover
{
    public enum Type { 
        SolarSystem, PlanetSystem, PlanetExplore, Nightsky, StarsNear
    }
    
    public TextMeshProUGUI buttonTopic;
    public Type type;

    protected override void OnEnable()
    {
        // Removing before adding keeps exactly one subscription, even if OnEnable runs twice
        // without an OnDisable in between.
        LocalizationManager.OnLocalizeEvent -= UpdateLocalizedText;
        LocalizationManager.OnLocalizeEvent += UpdateLocalizedText;
        UpdateLocalizedText();
    }
    
    protected override void OnDisable()
    {
        LocalizationManager.OnLocalizeEvent -= UpdateLocalizedText;
    }

    private void UpdateLocalizedText ()
    {
        string localizedString = "";
        int stylingIndex = -1;

        switch (type) {
            case Type.SolarSystem:
                localizedString = "objects/list/solarSystem";
                stylingIndex = 1;
                break;
            case Type.PlanetSystem:
                localizedString = "ui/view/planetSystem";
                stylingIndex = 1;
                break;
            case Type.PlanetExplore:
                localizedString = "ui/view/planetExplore";
                stylingIndex = 1;
                break;
            case Type.Nightsky:
                localizedString = "ui/view/nightsky";
                stylingIndex = 0;
                break;
            case Type.StarsNear:
                localizedString = "ui/view/nearStars";
                stylingIndex = 0;
                break;
        }

        // A type with no case leaves the key empty, and the label is blanked instead of
        // translated.
        if (string.IsNullOrEmpty(localizedString)) {
            buttonTopic.text = "";
            return;
        }

        string s = LocalizationManager.GetTranslation(localizedString);

        // Only the first separator kind found is used, checked in the order space, hyphen,
        // newline. A hyphen is removed by the split and becomes a line break.
        char sep = ' ';
        bool hasSeperator = false;
        if (s.Contains(" ")) {
            sep = ' ';
            hasSeperator = true;
        } else if (s.Contains("-")) {
            sep = '-';
            hasSeperator = true;
        } else if (s.Contains("\n")) {
            sep = '\n';
            hasSeperator = true;
        }
        if (hasSeperator) {
            var split = s.Split(new char[] {sep});
            // stylingIndex picks the part to shrink to 70%. A translation "A B" with index 1
            // becomes "A\n<size=70%>B</size>". An index past the last part leaves every part
            // unstyled, and text with no separator is shown unchanged.
            if (stylingIndex > -1 && stylingIndex < split.Length) {
                split[stylingIndex] = "<size=70%>"+split[stylingIndex]+"</size>";
            }
            s = string.Join("\n", split);
        }
        
        buttonTopic.text = s;
        
    }
}
