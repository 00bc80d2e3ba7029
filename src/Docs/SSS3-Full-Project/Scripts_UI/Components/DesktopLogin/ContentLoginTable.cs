/*
 * Login form that checks both fields are filled before passing the trimmed name and password to
 * onSubmit. Init must run first: it wires the submit button and records the normal placeholder and
 * field colours, from which red-tinted invalid colours are derived. An empty field is tinted on
 * submit and returns to normal once it gains focus. LateUpdate also moves focus from name to
 * password on Tab or Enter, and submits on Enter in the password field.
 */
using UnityEngine;
using UnityEngine.UI;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.DesktopLogin {
public class ContentLoginTable : MonoBehaviour {
    public TMPro.TMP_InputField fieldUserName;
    public TMPro.TMP_InputField fieldUserPassword;
    private Color inputFieldColorPlaceholder;
    private Color inputFieldColorTransition;
    private Color inputFieldColorInvalidPlaceholder;
    private Color inputFieldColorInvalidTransition;

    public UIButton buttonSubmit;
    public UIButton buttonHowToUnlock;
    public UIButton buttonActivationCode;
    public UIButton buttonBack;

    public System.Action<string, string> onSubmit;

    public void Init() {
        buttonSubmit.onClick += SubmitCheck;

        inputFieldColorPlaceholder = fieldUserName.placeholder.color;
        inputFieldColorTransition = fieldUserName.colors.normalColor;
        // Each invalid colour lies 60% of the way from the normal colour to red. For example, a
        // white placeholder becomes about (0.75, 0.4, 0.4).
        inputFieldColorInvalidPlaceholder = Color.Lerp(inputFieldColorPlaceholder, new Color(0.5882353f, 0f, 0f, 1f), 0.6f);
        inputFieldColorInvalidTransition = Color.Lerp(inputFieldColorTransition, new Color(1, 0f, 0f, 1f), 0.6f);
    }

    public void SubmitCheck() {
        string userName = fieldUserName.text.Trim();
        string userPassword = fieldUserPassword.text.Trim();

        bool allValid = true;

        // Both fields are checked, so every empty field is marked in one pass rather than only the
        // first.
        if (string.IsNullOrEmpty(userName)) {
            SetInputFieldValid(fieldUserName, false);
            allValid = false;
        }
        if (string.IsNullOrEmpty(userPassword)) {
            SetInputFieldValid(fieldUserPassword, false);
            allValid = false;
        }

        if (allValid) {
            if (onSubmit != null) {
                onSubmit(userName, userPassword);
            }
        }
    }

    /// <summary>
    /// ColorBlock is a struct, so it must be copied out, changed and assigned back for the change
    /// to take effect.
    /// </summary>
    private void SetInputFieldValid(TMPro.TMP_InputField i, bool v) {
        i.placeholder.color = v ? inputFieldColorPlaceholder : inputFieldColorInvalidPlaceholder;
        ColorBlock cb = i.colors;
        cb.normalColor = v ? inputFieldColorTransition : inputFieldColorInvalidTransition;
        i.colors = cb;
    }

    private bool focusedName;
    private bool focusedPassword;

    /// <summary>
    /// The focus flags are read before they are refreshed at the end. A key press is therefore
    /// handled for whichever field had focus in the previous frame, even if that field lost focus
    /// on this frame's press.
    /// </summary>
    void LateUpdate() {
        if (focusedName) {
            SetInputFieldValid(fieldUserName, true);
            if (Input.GetKeyDown(KeyCode.Tab) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return)) {
                fieldUserPassword.ActivateInputField();
            }
        } else if (focusedPassword) {
            SetInputFieldValid(fieldUserPassword, true);
            if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return)) {
                SubmitCheck();
            }
        }
        focusedName = fieldUserName.isFocused;
        focusedPassword = fieldUserPassword.isFocused;
    }
}
}
