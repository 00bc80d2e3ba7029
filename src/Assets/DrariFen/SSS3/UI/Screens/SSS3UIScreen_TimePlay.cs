/*
 * Time-playback screen that drives a shared Date object. Its buttons play, pause, return to actual
 * time or toggle keeping the same time of day, and close returns to the previous screen. Handlers
 * are attached in Awake, not Init. Each LateUpdate mirrors the Date state onto the buttons'
 * selected flags and manages the play-speed text.
 */
using DrariFen;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens
{
public class SSS3UIScreen_TimePlay : SSS3UIScreen
{
    public Date date;
    public UIButton buttonPlay, buttonPause, buttonActual, buttonSameDateTime, buttonClose;
    public TimePlaySlider timePlaySlider;
    public UITextHideTime playSpeedTopics;

    Date.PlayType playType;
    /// <summary>
    /// Set by OnEnable so that the first LateUpdate after the screen is shown displays the speed
    /// text even if the play type has not changed.
    /// </summary>
    bool enablePending;

    public override string GetScreenID() { return "TimePlay"; }


    void Awake()
    {
        buttonPlay.onClick += ClickPlay;
        buttonPause.onClick += ClickPause;
        buttonActual.onClick += ClickActual;
        buttonSameDateTime.onClick += ClickSameDayTime;
        buttonClose.onClick += ClickClose;
    }

    void OnEnable()
    {
        enablePending = true;
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        if (enablePending || this.playType != date.playType || date.playType == Date.PlayType.Play)
        {
            enablePending = false;
            this.playType = date.playType;
            playSpeedTopics.Show(true);
            // While playing, the text is re-shown every frame and never auto-hidden; other modes
            // show it once on a change and let it hide.
            playSpeedTopics.autoHide = (date.playType != Date.PlayType.Play);
        }
        buttonPlay.sel.v = date.playType == Date.PlayType.Play;
        buttonPause.sel.v = date.playType == Date.PlayType.Pause;
        buttonActual.sel.v = date.playType == Date.PlayType.Actual;
        buttonSameDateTime.sel.v = date.keepSameDayTime;
    }

    /// <summary>
    /// A zero speed falls back to the slider's speed at its midpoint, 0.5.
    /// </summary>
    void ClickPlay() { date.Play((date.playSpeed!=0) ? date.playSpeed : timePlaySlider.GetPlaySpeedFromPercent(0.5f)); }
    void ClickPause() { date.Pause(); }
    void ClickActual() { date.KeepActual(); }
    void ClickSameDayTime() { date.SetKeepSameDayTime(!date.keepSameDayTime); }
    void ClickClose() { 
        ui.SetScreenBack();
    }
}
}
