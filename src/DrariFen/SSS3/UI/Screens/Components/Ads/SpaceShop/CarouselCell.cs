/*
 * A recycled carousel cell that shows one item's sprite and passes that item to a callback when
 * its button is clicked. Carousel calls Set each time the cell is reused, which rebinds the data
 * and the callback, while the click handler is attached only once.
 */
namespace DrariFen.SSS3.UI.Screens.Components.Ads.SpaceShop
{
    using EnhancedUI.EnhancedScroller;
    using DrariFen.UI;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class CarouselCell : EnhancedScrollerCellView
    {
        public Image image;
        public UIButton button;

        [NonSerialized]
        public Carousel.CellData data;

        private Action<Carousel.CellData> action;

        private bool initDone = false;

        private void Init()
        {
            if (initDone) return;
            initDone = true;

            button.onClick += OnClick;
        }

        public virtual void Set(Carousel.CellData _data, Action<Carousel.CellData> _action)
        {
            data = _data;
            action = _action;
            Init();
            UpdateData();
        }

        private void OnClick()
        {
            if (action != null && data != null)
            {
                action(data);
            }
        }

        private void UpdateData()
        {
            // Set must be given non-null data, because the sprite is read from it directly.
            image.sprite = data.image;
        }
    }
}
