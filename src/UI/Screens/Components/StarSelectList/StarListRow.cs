/*
 * A recyclable scroller row holding a fixed set of star buttons. SetStarIDs creates the buttons on
 * first use and rebinds them from the row's ID list. It must run before SetStarIDSel, which needs
 * the buttons array.
 */
using System;
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using TMPro;
using DrariFen.Stars;

namespace DrariFen.SSS3.UI.Screens.Components.StarSelectList
{
    public class StarListRow : EnhancedScrollerCellView
    {
        public Transform buttonsParent;
        private StarListButton[] buttons;

        public void SetStarIDs(View view, int buttonsCount, Action<StarListButton> buttonAction, StarListButton buttonPrefab, System.Collections.Generic.List<int> starIDs)
        {
            if (this.buttons == null)
            {
                this.buttons = new StarListButton[buttonsCount];
                for (int i = 0; i < buttonsCount; i++)
                {
                    StarListButton button = Instantiate(buttonPrefab, this.buttonsParent, false);
                    this.buttons[i] = button;
                }
            }
            for (int i = 0; i < this.buttons.Length; i++)
            {
                this.buttons[i].holder.SetActive(true);
                // Slots past the end of starIDs get -1, which makes SetStar clear the button and
                // hide its holder again.
                this.buttons[i].SetStar(i < starIDs.Count ? starIDs[i] : -1, view, buttonAction);
            }
        }

        public void SetStarIDSel(int starIDSel)
        {
            for (int i = 0; i < this.buttons.Length; i++)
            {
                // Highlights the button whose star ID matches the selection and clears the others.
                this.buttons[i].sel.v=this.buttons[i].starID==starIDSel;
            }
        }
    }
}
