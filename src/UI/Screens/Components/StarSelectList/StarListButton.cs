/*
 * Binds one grid button to a star or star system, showing a name, a type label and a colour
 * gradient icon scaled by the star's radius ratio. Clicks are forwarded to the row's callback. An
 * ID of -1 clears the button and hides its contents. The type label depends on the localization
 * language, so LateUpdate keeps checking the language code and rewrites the label only when that
 * code changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DrariFen.Stars;
using DrariFen.UI;
using TMPro;
using I2.Loc;

namespace DrariFen.SSS3.UI.Screens.Components.StarSelectList
{
    public class StarListButton : UIButtonScrollRect
    {
        public GameObject holder;
        public StarGradientMapIcon icon;

        public TextMeshProUGUI fieldStarName;

        public TextMeshProUGUI fieldStarType;

        public int starID = -1;

        public StarsData.Node starNode;

        private StarsGroup starsGroup;
        private StarsData starsData;

        private Action<StarListButton> action;
        private int starsCount;
        private string localizedLang;

        private void Awake()
        {
            this.onClick += OnClick;
        }

        private void OnClick()
        {
            if(this.action != null)
            {
                this.action(this);
            }
        }

        public void SetStar(int _starID, View _view, Action<StarListButton> _action)
        {
            this.action = _action;
            if (_starID != -1)
            {
                this.starID = _starID;
                this.starsGroup = _view.elementsAll.starsGroup;
                this.starsData = this.starsGroup.stars.data;
                this.starNode = this.starsData.GetStarNode(starID);
                // When the node is the first child of its parent, the parent's name is shown.
                // Otherwise the combined star name from the stars data is used.
                string starName = (this.starNode != null && this.starNode.parent != null && this.starNode.parent.childs.IndexOf(this.starNode) == 0) ? this.starNode.parent.name : this.starsData.GetStarNameCombined(this.starID, true);
                this.name = "ButtonStar_" + starName;
                this.fieldStarName.text = starName;
                this.holder.SetActive(true);
                // Number of stars for this ID, read once per bind. UpdateLanguage uses it to
                // choose between a single star's type name and a system count name.
                this.starsCount = this.starsData.GetStarsCount(this.starID, false);
                this.localizedLang = ""; 
                // Fills the type label for the new star. Later calls only rewrite it when the
                // cached language code differs from the current one.
                this.UpdateLanguage();
                // Node data is preferred when a node exists. A null result from either source
                // falls back to the white gradient below.
                Gradient starColorGradient = (this.starNode != null) ? GetStarGradientFromStarNode(this.starNode) : this.starsData.GetStarGradient(this.starID);
                if (starColorGradient == null)
                {
                    starColorGradient = SpectralClass.GetStarGradient(SpectralClass.StarColorType.White);
                }
                this.icon.SetGradient(starColorGradient);
                float starRadiusRatio;
                // The radius ratio is looked up in order: the stored ratio table, then a computed
                // ratio, then 1 if both give NaN.
                if (!this.starsData.starRadiusRatios.Get(this.starID, out starRadiusRatio))
                {
                    starRadiusRatio = float.NaN;
                }
                if (float.IsNaN(starRadiusRatio))
                {
                    starRadiusRatio = this.starsData.GetStarRadiusRatio(this.starID);
                }
                if (float.IsNaN(starRadiusRatio))
                {
                    starRadiusRatio = 1f;
                }
                // Maps ratios 1 to 100 onto scales 0.25 to 1, clamped. For example, ratio 50.5
                // gives 49.5 / 99 = 0.5 and a scale of 0.625, while any ratio at or below 1 stays
                // at 0.25.
                float uiScale = Mathf.Lerp(0.25f, 1f, Mathf.Clamp01((starRadiusRatio - 1f) / 99f));
                this.icon.transform.localScale=new Vector3(uiScale, uiScale, 1f);
                return;
            }
            this.ClearStar();
        }

        private void ClearStar()
        {
            this.starID = -1;
            this.starNode = null;
            this.starsCount = 0;
            this.localizedLang = "";
            this.name = "ButtonStar_Empty";
            this.holder.SetActive(false);
        }

        private static Gradient GetStarGradientFromStarNode(StarsData.Node starNode)
        {
            // Without star data this logs and returns null, and SetStar then falls back to the
            // white gradient.
            if(starNode.starData == null)
            {
                Debug.LogError("missing starData for node[" + starNode.name + "] type["+ starNode.nodeType + "]");
                return null;
            }
            float temperatureK = starNode.starData.temperatureK;
            SpectralClass spectralClass = starNode.GetSpecClass();
            float colorIndex = starNode.colorIndex;
            // A missing colour index is derived from the temperature and spectral class.
            if (float.IsNaN(colorIndex))
            {
                colorIndex = StarsData.ConvertTemperatureKToColorIndex(temperatureK, spectralClass);
            }
            return SpectralClass.GetStarGradient(colorIndex, spectralClass);
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            // Cleared buttons skip the language check because they have no star to label.
            if (this.starID != -1)
            {
                this.UpdateLanguage();
            }
        }

        private void UpdateLanguage()
        {
            if (this.localizedLang == LocalizationManager.CurrentLanguageCode) return;
            this.localizedLang = LocalizationManager.CurrentLanguageCode;
            string starTypeName = this.starsData.GetStarTypeName(this.starID);
            // A lone star with a known type name shows that name. Anything else shows the
            // count-based system name.
            this.fieldStarType.text = this.starsCount == 1 && !string.IsNullOrEmpty(starTypeName) ? starTypeName : SpectralClass.GetStarSystemCountName(this.starsCount);
        }
    }
}
