/*
 * Adds a text line from a DescItem. The prefab's colour and size are overridden only when the
 * given strings parse. Alignment is set to top-left, top-right, top-centre or justified for "l",
 * "r", "c" or "j"; any other value leaves the alignment unchanged.
 */
using UnityEngine;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.DesktopVersionUpdate {
public class TextsList : ItemsListInstancer<TMPro.TextMeshProUGUI> {
    public TMPro.TextMeshProUGUI AddText(DesktopVersionCheck.DescItem desc) {
        TMPro.TextMeshProUGUI text = AddItem();

        Color color = prefab.color;
        // If the colour string does not parse, the text keeps the colour it already has.
        if (!string.IsNullOrEmpty(desc.color) && ColorUtility.TryParseHtmlString(desc.color, out color)) {
            text.color = color;
        }

        float size = prefab.fontSize;
        // A size such as "24" becomes a font size of 24; text that does not parse leaves the font
        // size unchanged.
        if (!string.IsNullOrEmpty(desc.size) && float.TryParse(desc.size, out size)) {
            text.fontSize = size;
        }

        if (!string.IsNullOrEmpty(desc.align)) {
            if (desc.align == "l") {
                text.alignment = TMPro.TextAlignmentOptions.TopLeft;
            } else if (desc.align == "r") {
                text.alignment = TMPro.TextAlignmentOptions.TopRight;
            } else if (desc.align == "c") {
                text.alignment = TMPro.TextAlignmentOptions.Top;
            } else if (desc.align == "j") {
                text.alignment = TMPro.TextAlignmentOptions.TopJustified;
            }
        }

        text.text = desc.text;

        return text;
    }
}
}
