/*
 * Fills the title area of a body's menu with a name and a type line, handling single stars,
 * multi-star systems and other bodies. SetTarget works out once whether the target is a star, and
 * if so its StarsGroup, star ID, star node and root node, and how many stars it has.
 * UpdateLanguage, called at once and then from LateUpdate, rewrites the texts only after a
 * language change.
 */
using DrariFen.SSS3.UI.Screens.Components.PlanetMenu;
using DrariFen.Stars;
using DrariFen.UI;
using TMPro;
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens.Components.SceneView.PlanetMenuAddons
{
    public class TitleButtonPlanet : MonoBehaviour
    {
        public UIButton button;
        public GameObject border;
        public TextMeshProUGUI topicPlanet;
        public TextMeshProUGUI topicType;

        Element.Target target = new Element.Target();

        Element element;
        Body body;

        bool isStar;
        /// <summary>
        /// -1 means the target is not a star; isStar is derived only from this value.
        /// </summary>
        int starID;
        
        int starsCount;
        StarsGroup starsGroup;
        /// <summary>
        /// The star's node in the group's star data, and the top node of its hierarchy; both are
        /// null when the target is not a star.
        /// </summary>
        public StarsData.Node starNode;
        public StarsData.Node starNodeRoot;

        string localizedLang;

        //##################################

        public void SetTarget(Element.Target _target)
        {
            // The same target keeps the current state and texts.
            if (target.EqualsCountingWithCreatedGroupChild(_target))
            {
                return;
            }

            target.CopyFrom(_target);
            target.ConvertElementToElementGroupIfPossible();

            element = target.GetElementOrCreatedGroupKeyElement();
            body = element != null ? element.body : null;

            //##################################

            starsGroup = null;
            starID = -1;
            if (element != null)
            {
                if (element != null && element.keyElementGroup is StarsGroup)
                {
                    starsGroup = element.keyElementGroup as StarsGroup;
                    starID = element.keyElementKey;
                }

                else if (body != null && body.type == Body.BodyType.Star)
                {
                    StarsGroup.FindStarIDFromTargetHierarchy(_target, out starsGroup, out starID);
                }
            }
            else if (target.GetTypeValue() == Element.Target.Type.Group && target.GetElementGroup() is StarsGroup)
            {
                starsGroup = target.GetElementGroup() as StarsGroup;
                starID = target.GetElementGroupKey();
            }
            starNode = starsGroup != null ? starsGroup.stars.data.GetStarNode(starID) : null;
            starNodeRoot = starNode != null ? starNode.GetRootNode() : null;

            isStar = (starID != -1);
            // isStar implies that a StarsGroup was found, so starsGroup is not null here.
            starsCount = isStar ? starsGroup.stars.data.GetStarsCount(starID, true) : 0;

            //##################################

            localizedLang = "";
            UpdateLanguage();
        }

        //##################################

        void LateUpdate()
        {
            UpdateLanguage();
        }

        void UpdateLanguage()
        {
            if (localizedLang == I2.Loc.LocalizationManager.CurrentLanguageCode)
            {
                return;
            }
            localizedLang = I2.Loc.LocalizationManager.CurrentLanguageCode;

            //##################################

            if (isStar)
            {
                string starTypeName = starsGroup.stars.data.GetStarTypeName(starID);

                // The root node name titles the whole star system when the star belongs to one;
                // otherwise the group gives the name of this child.
                topicPlanet.text = (starNodeRoot != null) ? starNodeRoot.name : starsGroup.GetKeyChildName(starID);

                // The spectral type name is shown only for a single star that has one; otherwise a
                // name for a system of that many stars is shown.
                topicType.text = starsCount == 1 && !string.IsNullOrEmpty(starTypeName) ? starTypeName : SpectralClass.GetStarSystemCountName(starsCount);

            }

            //##################################

            else if (body != null)
            {
                topicPlanet.text = body.GetLocalizedName();
                topicType.text = body.GetLocalizedTypeName();
            }
        }
    }
}
