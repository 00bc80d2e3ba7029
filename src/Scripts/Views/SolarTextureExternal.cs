/*
 * Fills a required Image with a downloaded texture for one SolarTextures.Prefab. Awake makes the
 * image transparent, and LateUpdate polls the texture loader each frame until the item is ready.
 * It then builds a sprite and restores the original color. SolarTextures maps each prefab to its
 * URL.
 */
using com.kleberswf.lib.core;
using TurboEngine;
using UnityEngine;
using UnityEngine.UI;

namespace DrariFen
{
	[RequireComponent(typeof(Image))]
	public class SolarTextureExternal : MonoBehaviour
	{
		public SolarTextures.Prefab prefab;

		private CacheItem<Texture2D> cacheItem;

		private Image image;
		private Color originalImageColor;
		[System.NonSerialized]
		public bool loaded = false;

		private void Awake()
		{
			image = GetComponent<Image>();
			Color color = image.color;
			originalImageColor = color;
			// Only alpha is zeroed, so the saved color can be restored unchanged once a sprite
			// exists.
			color.a = 0;
			image.color = color;
		}

		private void LateUpdate()
		{
			if (loaded)
			{
				return;
			}

			if (cacheItem == null)
			{
				// The load is requested once with this component as owner; later frames only poll
				// the same item.
				cacheItem = TexturesLoader.Instance.LoadItem(SolarTextures.GetURL(prefab), this);
			}

			if (cacheItem.ready)
			{
				// Set before the null check, so a load that yields no texture still stops polling
				// and leaves the image transparent.
				loaded = true;
				var texture = cacheItem.item;
				if (texture != null)
				{
					// The sprite covers the whole texture, with its pivot at the center.
					image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
					image.sprite.name = texture.name;
					image.color = originalImageColor;
				}
			}
		}
	}

	#region SolarTextures

	public static class SolarTextures
	{
		public enum Prefab
		{
			Messier_1_64,
			Messier_65_110,
			Banner_Ixtario_LabZZ,
			Banner_Ixtario_NonEmptyEmptiness,
			Banner_Ixtario_StrikeTelescopes
		}

		private const string WebURL = @"https://www.skyviewer.example/resources/Textures/";
		private const string WebURLBanners = @"https://www.skyviewer.example/resources/Banners/";
		public const string URL_Messier_1_64 = WebURL + "messier_1-64" + ".jpg";
		public const string URL_Messier_65_110 = WebURL + "messier_65-110" + ".jpg";
		public const string URL_Banner_Ixtario_LabZZ = WebURLBanners + "ixtario_banner_labzz" + ".png";
		public const string URL_Banner_Ixtario_NonEmptyEmptiness = WebURLBanners + "ixtario_banner_non-empty-emptiness" + ".png";
		public const string URL_Banner_Ixtario_StrikeTelescopes = WebURLBanners + "ixtario_banner_strike-telescopes" + ".png";

		public static string GetURL(Prefab prefab)
		{
			switch (prefab)
			{
				case Prefab.Messier_1_64:
					return URL_Messier_1_64;
				case Prefab.Messier_65_110:
					return URL_Messier_65_110;
				case Prefab.Banner_Ixtario_LabZZ:
					return URL_Banner_Ixtario_LabZZ;
				case Prefab.Banner_Ixtario_NonEmptyEmptiness:
					return URL_Banner_Ixtario_NonEmptyEmptiness;
				case Prefab.Banner_Ixtario_StrikeTelescopes:
					return URL_Banner_Ixtario_StrikeTelescopes;
				// Values outside the listed cases are logged and return null.
				default:
					Debug.LogError("SolarBundles Error - Trying to Get URL of Unknown Prefab[" + prefab.ToString() + "]");
					return null;
			}
		}
	}

	#endregion
}
