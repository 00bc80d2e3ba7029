/*
 * Base class for vertical option lists. A subclass's CreateButtons calls ClearButtons, then
 * AddButton once per entry, then base.CreateButtons, which asks a parent
 * UI_ScrollRect_InteractableItemControl to create its items. Awake builds the list and routes
 * every button's action to the overridable ButtonClick.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class OptionsUI_VListScreen : MonoBehaviour
{
    public OptionsUI_VListButton buttonPrefab;
    public Transform buttonsParent;
    
    public List<OptionsUI_VListButton> buttons = new List<OptionsUI_VListButton>();

    public virtual void CreateButtons()
    {
        UI_ScrollRect_InteractableItemControl interactableItemControl = GetComponentInParent<UI_ScrollRect_InteractableItemControl>();
        if(interactableItemControl != null)
        {
            interactableItemControl.CreateItemsOnAwake();
        }
    }

    public void ClearButtons()
    {
        foreach(OptionsUI_VListButton button in buttons)
        {
            // DestroyImmediate removes the old buttons at once, before the new ones are added in
            // the same call.
            DestroyImmediate(button.gameObject);
        }
        buttons.Clear();
    }

    protected OptionsUI_VListButton AddButton(string topic, object id = null)
    {
        // With a null id, the topic text becomes the id; for example, AddButton("English") has id
        // "English".
        if(id == null)
            id = topic;

        OptionsUI_VListButton button = Instantiate(buttonPrefab) as OptionsUI_VListButton;

        button.buttonAction = ButtonClick;

        button.transform.SetParent(buttonsParent.transform,false);
        buttons.Add(button);
        button.transform.SetAsLastSibling();
        button.gameObject.SetActive(true);
        button.T_Name.text = topic;
        button.id = id;
        // The object name comes from the id, for example "Button_English", or the resolution's
        // text form.
        button.name = "Button_"+id;

        return button;
    }

    protected virtual void ButtonClick(OptionsUI_VListButton button)
    {
    
    }

    protected virtual void Awake()
    {
        // CreateButtons is virtual, so a subclass's list is built here in Awake.
        CreateButtons();

        foreach(OptionsUI_VListButton button in buttons)
        {
            button.buttonAction = ButtonClick;
        }
    }
}
