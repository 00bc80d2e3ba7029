/*
 * A grid slot with a main button and an optional sub button. Each can show a rendered body and a
 * localized topic, and each runs its stored callback with its body when clicked. The planets list
 * configures a slot through the SetMain and SetSub variants after Clear. Clear hides the whole
 * slot, and only SetMain makes it visible again. Topics are re-translated on enable and whenever
 * the language changes.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using SolarBodyRendering;

public class ControlUI_ViewSelectPlanetsButton : MonoBehaviour {

	public TechUI_ButtonHover buttonMain;
	public TechUI_ButtonHover buttonSub;
    public GameObject buttonSubAlt;

    public TextMeshProUGUI topicMain;
    public TextMeshProUGUI topicSub;

    public RenderBodyImage renderMain;
    public RenderBodyImage renderSub;
    public GameObject renderSubAlt;

    public GameObject arrowMainUp;
    public GameObject arrowSubDown;

    public SolarBody bodyMain;
    public SolarBody bodySub;

    private System.Action<SolarBody> actionMain;
    private System.Action<SolarBody> actionSub;

    private string topicLocalizedMain;
    private string topicLocalizedSub;

    /// <summary>
    /// Click listeners are attached once per instance. Pooled slots are reused by replacing
    /// actionMain and actionSub, not by subscribing again.
    /// </summary>
    private void Awake()
    {
        this.buttonMain.onClick += this.OnClickMain;
        this.buttonSub.onClick += this.OnClickSub;
    }

    private void OnClickMain ()
    {
        if (this.actionMain != null) {
            this.actionMain(this.bodyMain);
        }
    }

    /// <summary>
    /// Arrow sub buttons are set up with no body, so the main body is passed instead. This is how
    /// the moons arrow gives its planet to the list.
    /// </summary>
    private void OnClickSub()
    {
        if (this.actionSub != null) {
            this.actionSub(this.bodySub != null ? this.bodySub : this.bodyMain);
        }
    }

    public void OnEnable()
    {
        LocalizationManager.OnLocalizeEvent -= this.UpdateTopicMain;
        LocalizationManager.OnLocalizeEvent -= this.UpdateTopicSub;
        LocalizationManager.OnLocalizeEvent += this.UpdateTopicMain;
        LocalizationManager.OnLocalizeEvent += this.UpdateTopicSub;

        this.UpdateTopicMain();
        this.UpdateTopicSub();
    }

    public void OnDisable()
    {
        LocalizationManager.OnLocalizeEvent -= this.UpdateTopicMain;
        LocalizationManager.OnLocalizeEvent -= this.UpdateTopicSub;
    }
    
    /// <summary>
    /// _topicLocalized is a localization key, not display text; a null or empty key hides the main
    /// topic.
    /// </summary>
    public void SetMain(System.Action<SolarBody> _action, SolarBody _body, float _scale, string _topicLocalized)
    {
        this.actionMain = _action;
        this.bodyMain = _body;
        this.renderMain.SetBody(_body);
        this.renderMain.scale = _scale;

        this.topicLocalizedMain = _topicLocalized;

        this.buttonMain.gameObject.SetActive(true);
        this.renderMain.gameObject.SetActive(true);
        this.UpdateTopicMain();
        
        this.gameObject.SetActive(true);
    }

    public void SetMain (System.Action<SolarBody> _action, SolarBody _body = null, float _scale = 1f)
    {
        this.SetMain(_action, _body, _scale, Control.A.solarSystem.GetBodyTopic_LocalizedPath(_body));
    }

	/// <summary>
	/// The arrow is enabled before SetMain, and only Clear turns it off again.
	/// </summary>
	public void SetMainArrowUp (System.Action<SolarBody> _action, string _topicLocalized)
    {
        this.arrowMainUp.gameObject.SetActive(true);
        this.SetMain(_action, null, 1f, _topicLocalized);
    }
    
    /// <summary>
    /// SetSub does not activate the slot itself, so a sub part shows only once SetMain has also
    /// been called.
    /// </summary>
    public void SetSub(System.Action<SolarBody> _action, SolarBody _body, float _scale, string _topicLocalized)
    {
        this.actionSub = _action;
        this.bodySub = _body;
        this.renderSub.SetBody(_body);
        this.renderSub.scale = _scale;

        this.topicLocalizedSub = _topicLocalized;

        this.buttonSub.gameObject.SetActive(true);
        this.renderSub.gameObject.SetActive(true);
        // The alternate sub placeholders are visible only while no sub is set; Clear turns them
        // back on.
        this.buttonSubAlt.SetActive(false);
        this.renderSubAlt.SetActive(false);
        this.UpdateTopicSub();
    }

    public void SetSub(System.Action<SolarBody> _action, SolarBody _body = null, float _scale = 1f)
    {
        this.SetSub(_action, _body, _scale, Control.A.solarSystem.GetBodyTopic_LocalizedPath(_body));
    }

    public void SetSubArrowDown(System.Action<SolarBody> _action, string _topicLocalized)
    {
        this.arrowSubDown.gameObject.SetActive(true);
        this.SetSub(_action, null, 1f, _topicLocalized);
    }
    
    /// <summary>
    /// Returns the slot to its empty, hidden state. It runs before each refill and when a slot goes
    /// to the pool, so every Set call starts from hidden parts and enables only what it needs.
    /// </summary>
    public void Clear()
    {
        this.gameObject.SetActive(false);

        this.bodyMain = null;
        this.bodySub = null;
        this.renderMain.ClearBody();
        this.renderSub.ClearBody();

        this.topicLocalizedMain = "";
        this.topicLocalizedSub = "";
        
        this.buttonMain.gameObject.SetActive(false);
        this.buttonSub.gameObject.SetActive(false);
        this.renderMain.gameObject.SetActive(false);
        this.renderSub.gameObject.SetActive(false);
        this.arrowMainUp.SetActive(false);
        this.arrowSubDown.SetActive(false);
        this.topicMain.gameObject.SetActive(false);
        this.topicSub.gameObject.SetActive(false);
        this.buttonSubAlt.SetActive(true);
        this.renderSubAlt.SetActive(true);
    }
    
    private void UpdateTopicMain()
    {
        if (!string.IsNullOrEmpty(this.topicLocalizedMain)) {
            this.topicMain.gameObject.SetActive(true);
            // Spaces become line breaks, so a multi-word name such as "Dwarf planets" is shown one
            // word per line.
            this.topicMain.text = LocalizationManager.GetTranslation(this.topicLocalizedMain).Replace(" ", "\n");
        } else {
            this.topicMain.gameObject.SetActive(false);
        }
    }
        
    private void UpdateTopicSub()
    {
        if (!string.IsNullOrEmpty(this.topicLocalizedSub)) {
            this.topicSub.gameObject.SetActive(true);
            this.topicSub.text = LocalizationManager.GetTranslation(this.topicLocalizedSub).Replace(" ", "\n");
        } else {
            this.topicSub.gameObject.SetActive(false);
        }
    }
    
}
