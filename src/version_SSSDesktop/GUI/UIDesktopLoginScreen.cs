/*
 * Drives the desktop unlock flow as a set of panels, of which SetCnt shows one at a time. The
 * panels are: a first choice between trial, unlock and exit; trial panels; a login form; help; a
 * loading state; and one panel per web result. Button handlers are wired once in Init and mostly
 * switch panels or call outside services. Try It opens the first trial panel when the trial count
 * is zero and the trial-finished panel otherwise. Submitting trims both fields and marks empty
 * ones red. Otherwise it shows loading and hands the credentials to UnlockDesktop, whose callback
 * ResultFromWeb picks the result panel.
 */
using System;
using UnityEngine;
using TMPro;
using com.kleberswf.lib.core;
using UnityEngine.UI;

public class UIDesktopLoginScreen : MonoBehaviour {
    
    public GameObject cntFirstSelect;
    public GameObject cntTryIt;
    public GameObject cntTryFinish;
    public GameObject cntLoginTable;
    public GameObject cntHowToUnlock;
    public GameObject cntLoading;
    public GameObject cntResultCustomError;
    public GameObject cntResultConnectionError;
    public GameObject cntResultUserNotFound;
    public GameObject cntResultUserNotUnlocked;
    public GameObject cntResultUserUnlocked;
    /// <summary>
    /// Every panel that SetCnt toggles, built in Init.
    /// </summary>
    GameObject[] cnts;

    // FirstSelect
    public UI_Stats_Element cntFirstSelect_btnTryIt;
    public UI_Stats_Element cntFirstSelect_btnUnlock;
    public UI_Stats_Element cntFirstSelect_btnExit;

    // TryIt
    public UI_Stats_Element cntTryIt_btnTryIt;
    public UI_Stats_Element cntTryIt_btnOnlineVersion;
    public UI_Stats_Element cntTryIt_btnBack;

    // TryFinish
    public UI_Stats_Element cntTryFinish_btnTryItMore;
    public UI_Stats_Element cntTryFinish_btnPurchase;
    public UI_Stats_Element cntTryFinish_btnOnlineVersion;
    public UI_Stats_Element cntTryFinish_btnBack;

    // LoginTable
    public TMP_InputField cntLoginTable_fieldUserName;
    public TMP_InputField cntLoginTable_fieldUserPassword;
    /// <summary>
    /// Normal colors captured from the user name field in Init, plus red-tinted invalid versions of
    /// them. Both input fields share these colors.
    /// </summary>
    Color inputFieldColorPlaceholder;
    Color inputFieldColorTransition;
    Color inputFieldColorInvalidPlaceholder;
    Color inputFieldColorInvalidTransition;

    
    
    public UI_Stats_Element cntLoginTable_btnSubmit;
    public UI_Stats_Element cntLoginTable_btnHowToUnlock;
    public UI_Stats_Element cntLoginTable_btnBack;

    // HowToUnlock
    public UI_Stats_Element cntHowToUnlock_btnStepCreateAccount;
    public UI_Stats_Element cntHowToUnlock_btnStepPurchase;

    // ResultUserUnlocked
    public UI_Stats_Element cntResultUserUnlocked_btnOK;

    // Retry and Back Buttons
    public GameObject cntButtonsRetryBack;
    public UI_Stats_Element cntButtonsRetryBack_btnRetry;
    public UI_Stats_Element cntButtonsRetryBack_btnBack;
    
    // Extras
    public TextMeshProUGUI cntResultUserUnlocked_UserName;

    // System Callback
    public Action onValidateFinish;
    public Action onTrialStart;

    void Awake() {
        Init();
    }

    /// <summary>
    /// Guards Init so handlers are attached once, whether Awake or SetCnt runs it first. The public
    /// methods can reach SetCnt on an object whose Awake has not yet run because it was never
    /// active.
    /// </summary>
    bool initDone;
    private void Init () {
        
        if (initDone)
            return;
        initDone = true;

        cnts = new[] {
            cntFirstSelect,
            cntTryIt,
            cntTryFinish,
            cntLoginTable,
            cntHowToUnlock,
            cntLoading,
            cntResultCustomError,
            cntResultConnectionError,
            cntResultUserNotFound,
            cntResultUserNotUnlocked,
            cntResultUserUnlocked
        };

        // FirstSelect
        cntFirstSelect_btnTryIt.onClick += () => SetCnt (Singleton<UnlockDesktop>.Instance.trial.count == 0 ? cntTryIt : cntTryFinish);
        cntFirstSelect_btnUnlock.onClick += () => SetCnt (cntLoginTable);
        cntFirstSelect_btnExit.onClick += () => Application.Quit();

        // TryIt
        cntTryIt_btnTryIt.onClick += () => onTrialStart?.Invoke();
        cntTryIt_btnOnlineVersion.onClick += () => ControlSSS3.A.OpenHomepage();
        cntTryIt_btnBack.onClick += () => SetCnt (cntFirstSelect);

        // TryFinish
        cntTryFinish_btnTryItMore.onClick += () => onTrialStart?.Invoke();
        cntTryFinish_btnPurchase.onClick += () => ControlSSS3.A.OpenHomepageDesktopDownload();
        cntTryFinish_btnOnlineVersion.onClick += () => ControlSSS3.A.OpenHomepage();
        cntTryFinish_btnBack.onClick += () => SetCnt (cntFirstSelect);

        // LoginTable
        cntLoginTable_btnSubmit.onClick += SubmitCheck;
        cntLoginTable_btnHowToUnlock.onClick += () => SetCnt (cntHowToUnlock);
        cntLoginTable_btnBack.onClick += () => SetCnt (cntFirstSelect);

        // HowToUnlock
        cntHowToUnlock_btnStepCreateAccount.onClick += () => ControlSSS3.A.OpenHomepageRegister();
        cntHowToUnlock_btnStepPurchase.onClick += () => ControlSSS3.A.OpenHomepageDesktopDownload();

        // Retry and Back Buttons
        cntButtonsRetryBack_btnRetry.onClick += () => { 
            // Returns to the form first, which resets the field colors, then resubmits the
            // credentials still typed there.
            SetCnt (cntLoginTable);
            SubmitCheck();
        };
        cntButtonsRetryBack_btnBack.onClick += () => SetCnt (cntLoginTable);

        // ResultUserUnlocked
        cntResultUserUnlocked_btnOK.onClick += () =>  onValidateFinish?.Invoke();
        
        inputFieldColorPlaceholder = cntLoginTable_fieldUserName.placeholder.color;
        inputFieldColorTransition = cntLoginTable_fieldUserName.colors.normalColor;
        // Invalid colors move 60% toward dark red or red. For example, a gray placeholder (0.5,
        // 0.5, 0.5) becomes about (0.55, 0.2, 0.2).
        inputFieldColorInvalidPlaceholder = Color.Lerp(inputFieldColorPlaceholder, new Color(0.5882353f, 0, 0, 1f), 0.6f);
        inputFieldColorInvalidTransition = Color.Lerp(inputFieldColorTransition, new Color(1f, 0, 0, 1f), 0.6f);
    }


    void SetCnt (GameObject cnt) {
        Init();
        foreach (var c in cnts) {
            // Only the matching panel stays active. A cnt not in the list hides them all.
            c.SetActive(c == cnt);
        }
        
        // The shared retry/back bar appears on help and on the four error panels. Retry is left
        // out on help and on user-not-found. Back always returns to the login form.
        bool errorCnt = (cnt == cntResultCustomError || cnt == cntResultConnectionError || cnt == cntResultUserNotFound || cnt == cntResultUserNotUnlocked);
        cntButtonsRetryBack.SetActive (cnt == cntHowToUnlock || errorCnt);
        cntButtonsRetryBack_btnRetry.gameObject.SetActive (cnt == cntResultCustomError || cnt == cntResultConnectionError || cnt == cntResultUserNotUnlocked);
        cntButtonsRetryBack_btnBack.gameObject.SetActive (cnt == cntHowToUnlock || errorCnt);

        // Every panel switch clears the red highlight from both fields.
        SetInputFieldValid(cntLoginTable_fieldUserName, true);
        SetInputFieldValid(cntLoginTable_fieldUserPassword, true);
    }

    public void SetCntFirst () {
        SetCnt(cntFirstSelect);
    }

    public void SetCntTrialFinished (bool enableTryMore) {
        cntTryFinish_btnTryItMore.gameObject.SetActive(enableTryMore);
        SetCnt(cntTryFinish);
    }

    void SubmitCheck () {
        var userName = cntLoginTable_fieldUserName.text.Trim();
        var userPassword = cntLoginTable_fieldUserPassword.text.Trim();

        bool valid = true;
        
        // Both fields are checked before deciding, so an empty name and an empty password are
        // marked together.
        if (userName == "") {
            SetInputFieldValid(cntLoginTable_fieldUserName, false);
            valid = false;
        }
        if (userPassword == "") {
            SetInputFieldValid(cntLoginTable_fieldUserPassword, false);
            valid = false;
        }
        if (valid) {
            SetCnt(cntLoading);
            // The loading panel stays until UnlockDesktop calls ResultFromWeb.
            Singleton<UnlockDesktop>.Instance.LogInAndVerifyPurchase(userName, userPassword, ResultFromWeb);
        }
    }

    void SetInputFieldValid (TMP_InputField i, bool v) {
        // ColorBlock is a struct, so it is copied, changed and assigned back for the tint to take
        // effect.
        i.placeholder.color = v ? inputFieldColorPlaceholder : inputFieldColorInvalidPlaceholder;
        var c = i.colors;
        c.normalColor = v ? inputFieldColorTransition : inputFieldColorInvalidTransition;
        i.colors = c;
    }

    void ResultFromWeb (UnlockDesktop.LoadUserFromWebResult result) {
        switch (result) {
        case UnlockDesktop.LoadUserFromWebResult.CustomError: SetCnt(cntResultCustomError); break;
        case UnlockDesktop.LoadUserFromWebResult.ConnectionError: SetCnt(cntResultConnectionError); break;
        case UnlockDesktop.LoadUserFromWebResult.UserNotFound: SetCnt(cntResultUserNotFound); break;
        case UnlockDesktop.LoadUserFromWebResult.UserNotUnlocked: SetCnt(cntResultUserNotUnlocked); break;
        case UnlockDesktop.LoadUserFromWebResult.UserUnlocked: 
            SetCnt(cntResultUserUnlocked); 
            // The name shown is read from the form again, trimmed as it was on submit.
            cntResultUserUnlocked_UserName.text = cntLoginTable_fieldUserName.text.Trim();
            break;
        }
    }

    /// <summary>
    /// Focus flags saved at the end of the previous Update.
    /// </summary>
    bool focusedName, focusedPassword;
    void Update () {
        // Keys are matched against the focus saved last frame, not the current focus. While a
        // field is focused, its red highlight is cleared every frame. Tab or Enter in the name
        // field moves to the password field, and Enter in the password field submits.
        if (cntLoginTable.activeSelf) {
            if (focusedName) {
                SetInputFieldValid(cntLoginTable_fieldUserName, true);
                if (Input.GetKeyDown(KeyCode.Tab) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return)) {
                    cntLoginTable_fieldUserPassword.ActivateInputField();
                }
            } else if (focusedPassword) {
                SetInputFieldValid(cntLoginTable_fieldUserPassword, true);
                if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return)) {
                    SubmitCheck();
                }
            }
            focusedName = cntLoginTable_fieldUserName.isFocused;
            focusedPassword = cntLoginTable_fieldUserPassword.isFocused;
        }
    }
}
