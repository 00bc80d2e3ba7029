/*
 * List instancer for date buttons. Each button it creates is hooked to one shared buttonAction, so
 * callers handle every click in one place and receive the Button that was clicked.
 */
using System;
using UnityEngine;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.BodyDates {
public class ButtonsList : ItemsListInstancer<Button> {
    public System.Action<Button> buttonAction;

    public override Button InstantiateOrCreate() {
        Button button = base.InstantiateOrCreate();
        button.buttonAction += ButtonAction;
        return button;
    }

    void ButtonAction(Button button) {
        if (buttonAction != null) {
            buttonAction(button);
        }
    }
}
}
