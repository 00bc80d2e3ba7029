using DrariFen.DeepSpace;
using DrariFen.ImageLoaders;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DrariFen.SSS3.UI.Screens.Components.SceneView.PlanetMenuAddons
{
	// The page of a Messier object: its picture from the Messier gallery and its names.
	public class ContentMessier : MonoBehaviour
	{
		SSS3UIControl ui;

		public Image image;
		public TextMeshProUGUI fieldName;

		Element.Target target = new Element.Target();
		MessierObject messier;
		string localizedLang = "";

		public void Init(SSS3UIControl _ui)
		{
			ui = _ui;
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
			localizedLang = "";
			UpdateLanguage();
		}

		void LateUpdate()
		{
			UpdateLanguage();
		}

		void UpdateLanguage()
		{
			if (localizedLang == I2.Loc.LocalizationManager.CurrentLanguageCode)
				return;
			localizedLang = I2.Loc.LocalizationManager.CurrentLanguageCode;
			if (fieldName != null)
				fieldName.text = messier != null ? messier.GetLocalizedNameCombined() : "";
		}
	}
}
