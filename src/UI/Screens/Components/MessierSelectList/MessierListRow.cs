/*
 * A recyclable scroller row holding a fixed set of Messier buttons. SetMessierCol0 must run before
 * SetMessierIDSel, because the buttons array is only built on the first bind.
 */
using System;
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using TMPro;

namespace DrariFen.SSS3.UI.Screens.Components.MessierSelectList
{
    public class MessierListRow : EnhancedScrollerCellView
    {
        public Transform buttonsParent;
        private MessierListButton[] buttons;

        public void SetMessierCol0(int messierID0, View view, MessierListButton buttonPrefab, int buttonsCount, Action<MessierListButton> buttonAction)
        {
            // Buttons are created once per row object and reused when the scroller recycles the
            // row, so buttonsCount only matters on the first call.
            if (this.buttons == null)
            {
                this.buttons = new MessierListButton[buttonsCount];
                for (int i = 0; i < buttonsCount; i++)
                {
                    MessierListButton button = Instantiate(buttonPrefab, this.buttonsParent, false);
                    this.buttons[i] = button;
                }
            }
            for (int i = 0; i < this.buttons.Length; i++)
            {
                this.buttons[i].SetMessier(messierID0 + i, view, buttonAction);
            }
        }

        public void SetMessierIDSel(int messierIDSel)
        {
            for (int i = 0; i < this.buttons.Length; i++)
            {
                // Highlights the button whose ID matches the selection and clears the others.
                this.buttons[i].sel.v=this.buttons[i].messierID==messierIDSel;
            }
        }
    }
}
