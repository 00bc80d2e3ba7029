/*
 * Binds one grid button to a Messier object: its ID label, an optional common name and its image.
 * Clicks are forwarded to the callback handed in by the row. An ID past the end of the view's
 * messier list turns the button into a hidden placeholder with messierID -1.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DrariFen.DeepSpace;
using DrariFen.ImageLoaders;
using DrariFen.UI;
using TMPro;
using I2.Loc;

namespace DrariFen.SSS3.UI.Screens.Components.MessierSelectList
{
    public class MessierListButton : UIButtonScrollRect
    {
        public GameObject holder;
        public TextMeshProUGUI fieldMessierID;
        public TextMeshProUGUI fieldMessierName;
        public Image image;

        public int messierID = -1;

        private Action<MessierListButton> action;

        private void Awake()
        {
            // The handler is subscribed once. SetMessier only swaps the stored callback when the
            // row rebinds the button.
            this.onClick += OnClick;
        }

        private void OnClick()
        {
            if(this.action != null)
            {
                this.action(this);
            }
        }

        public void SetMessier(int _messierID, View _view, Action<MessierListButton> _action)
        {
            this.action = _action;
            // Any ID above the list count, such as the spare slots in the last row, falls through
            // to the empty branch below.
            if (_messierID <= _view.elementsAll.messier.Count)
            {
                this.messierID = _messierID;
                MessierObject element = _view.elementsAll.messier[this.messierID - 1];
                this.name = "ButtonMessier_" + this.messierID;
                string localizedCommonName = element.GetLocalizedCommonName();
                this.fieldMessierID.text = element.GetLocalizedMessierIDName();
                // Objects without a common name hide the name line, so only the ID label shows.
                if (!string.IsNullOrEmpty(localizedCommonName))
                {
                    this.fieldMessierName.text = localizedCommonName;
                    this.fieldMessierName.gameObject.SetActive(true);
                }
                else
                {
                    this.fieldMessierName.gameObject.SetActive(false);
                }
                Messier.Instance.Load(element.messierID, this.image);
                this.holder.SetActive(true);
                return;
            }
            this.messierID = -1;
            this.name = "ButtonMessier_Empty";
            this.holder.SetActive(false);
        }
    }
}
