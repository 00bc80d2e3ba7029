using DrariFen.SSS3.UI.Screens.Components.SceneView.PlanetMenuAddons.ContentStarsEncyclopedia;
using DrariFen.Stars;
using DrariFen.UI;
using TMPro;
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens.Components.SceneView.PlanetMenuAddons
{
	// The encyclopedia page of a star: the table of the star (or of each star of its system) and the visit button,
	// or, inside the star's system, the encyclopedia field in its place.
	public class ContentStarEncyclopedia : MonoBehaviour
	{
		public UIButton buttonVisit;
		public TextMeshProUGUI fieldEncyclopedia;
		public StarNodeTable starTable;

		Element.Target target = new Element.Target();

		// PlanetMenu hands its UI over; the page needs nothing from it
		public void Init(SSS3UIControl _ui)
		{
		}

		public void SetTarget(Element.Target _target)
		{
			if (target.EqualsCountingWithCreatedGroupChild(_target))
				return;
			target.CopyFrom(_target);
			target.ConvertElementToElementGroupIfPossible();

			StarsGroup starsGroup = null;
			int starID = -1;
			Element element = target.GetElementOrCreatedGroupKeyElement();
			if (element != null && element.keyElementGroup is StarsGroup)
			{
				starsGroup = element.keyElementGroup as StarsGroup;
				starID = element.keyElementKey;
			}
			else if (element != null && element.body != null && element.body.type == Body.BodyType.Star)
			{
				StarsGroup.FindStarIDFromTargetHierarchy(target, out starsGroup, out starID);
			}
			else if (element == null && target.GetTypeValue() == Element.Target.Type.Group && target.GetElementGroup() is StarsGroup)
			{
				starsGroup = target.GetElementGroup() as StarsGroup;
				starID = target.GetElementGroupKey();
			}

			bool valid = starsGroup != null && starID != -1 && starTable != null && starTable.SetFromData(starsGroup.stars.data, starID);
			if (valid)
				starTable.FinalizeFieldsAndRows();
			if (starTable != null)
				starTable.gameObject.SetActive(valid);
		}
	}
}
