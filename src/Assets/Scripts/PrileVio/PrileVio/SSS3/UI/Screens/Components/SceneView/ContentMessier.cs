using DrariFen.DeepSpace;
using DrariFen.ImageLoaders;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DrariFen.SSS3.UI.Screens.Components.SceneView.PlanetMenuAddons
{
	// The page of a Messier object: its picture from the Messier gallery and its names (MessierObject keeps them
	// for the current language).
	public class ContentMessier : MonoBehaviour
	{
		public Image image;
		public TextMeshProUGUI fieldName;

		Element.Target target = new Element.Target();
		MessierObject messier;

		// PlanetMenu hands its UI over; the page needs nothing from it
		public void Init(SSS3UIControl _ui)
		{
		}

		public void SetTarget(Element.Target _target)
		{
			if (target.EqualsCountingWithCreatedGroupChild(_target))
				return;
			target.CopyFrom(_target);
			Element element = target.GetElementOrCreatedGroupKeyElement();
			messier = (element != null && element.dso != null) ? element.dso.messier : null;
			if (messier != null)
				Messier.Instance.Load(messier.messierID, image);
			LateUpdate();
		}

		void LateUpdate()
		{
			fieldName.text = messier != null ? messier.GetLocalizedNameCombined() : "";
		}
	}
}
