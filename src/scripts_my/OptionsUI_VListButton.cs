/*
 * A list button that lazily caches its UI_Stats_Element and that element's stats. It forwards
 * clicks from the element to buttonAction, passing itself so the owning screen can read id.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

[RequireComponent(typeof(UI_Stats_Element))]
public class OptionsUI_VListButton : MonoBehaviour
{
    public delegate void ButtonActionDelegate(OptionsUI_VListButton button);

    private UI_Stats_Element _statsElement = null;
    public UI_Stats_Element statsElement
    {
        get
        {
            // Looked up on first access; RequireComponent keeps the component on the object.
            if(_statsElement == null)
            {
                _statsElement = GetComponent<UI_Stats_Element>();
            }
            return _statsElement;
        }
    }

    private UI_Stats _stats = null;
    public UI_Stats stats
    {
        get
        {
            if(_stats == null && statsElement != null)
            {
                _stats = statsElement.stats;
            }
            return _stats;
        }
    }

    public TextMeshProUGUI T_Name;

    public ButtonActionDelegate buttonAction;

    /// <summary>
    /// Any object; the screens cast it back to string or Resolution.
    /// </summary>
    public object id;
    
    protected virtual void Awake()
    {
        statsElement.onClick += ActionClick;
    }

    protected virtual void ActionClick()
    {
        // With no action assigned, a click is ignored.
        if(buttonAction!=null)
            buttonAction(this);
    }
}
