/*
 * Starts a fresh location lookup through the shared GeoFind singleton when clicked, and shows its
 * progress by switching between four text labels. Each LateUpdate polls the finder's status; when
 * it changes, the time is stored and the shown state is reset to it. A Found result stays for 2
 * seconds and an Error for 1 second before the button falls back to its clickable Find state. For
 * example, Found at time 10 shows until the first frame after 12. Labels are rebuilt only on
 * frames where the shown state changes.
 */
using com.kleberswf.lib.core;
using static DrariFen.SSS3.UI.Screens.Components.Geo.CitiesList.Control;
using I2.Loc;
using DrariFen.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DrariFen.SSS3.UI.Screens.Components.Geo.CitiesList
{
    public class ButtonFindMyPlace : UIButton
    {
	    public DrariFen.Geo geo;
	    public Image collider;
	    public TextMeshProUGUI T_Find;
	    public TextMeshProUGUI T_Finding;
	    public TextMeshProUGUI T_Found;
	    public TextMeshProUGUI T_Error;

		/// <summary>
		/// -1 means no status has been seen yet, which forces a redraw on the first LateUpdate.
		/// </summary>
		private float geoStatusTime = -1;
		private GeoFind.Status geoStatus = GeoFind.Status.None;
		/// <summary>
		/// Shown state; it can fall back to None while the finder still reports Found or Error.
		/// </summary>
		private GeoFind.Status btnStatus = GeoFind.Status.None;

		protected override void ClickTrigger()
		{
			geo.SetUpdateTypeAuto();
			Singleton<GeoFind>.Instance.FindNew();

			base.ClickTrigger();
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();

			var geoFind = Singleton<GeoFind>.Instance;
			var update = false;
			if (geoStatus != geoFind.status || geoStatusTime == -1)
			{
				geoStatus = geoFind.status;
				geoStatusTime = Time.time;

				btnStatus = geoStatus;
				update = true;
			}

			switch (btnStatus)
			{
				case GeoFind.Status.Found:
				{
					if (Time.time > geoStatusTime + 2f)
					{
						btnStatus = GeoFind.Status.None;
						update = true;
					}
				}
				break;
				case GeoFind.Status.Error:
				{
					if (Time.time > geoStatusTime + 1f)
					{
						btnStatus = GeoFind.Status.None;
						update = true;
					}
				}
				break;
			}

			if (!update)
				return;

			// Only the None state turns raycasts back on, so clicks are ignored while finding or
			// while a result is shown.
			collider.raycastTarget = false;
			T_Find.gameObject.SetActive(false);
			T_Finding.gameObject.SetActive(false);
			T_Found.gameObject.SetActive(false);
			T_Error.gameObject.SetActive(false);

			switch (btnStatus)
			{
				case GeoFind.Status.None:
				{
					collider.raycastTarget = true;
					T_Find.gameObject.SetActive(true);
				}
				break;
				case GeoFind.Status.Finding:
				{
					T_Finding.gameObject.SetActive(true);
				}
				break;
				case GeoFind.Status.Found:
				{
					T_Found.text = LocalizationManager.GetTranslation("ui/location/myLocation") + (!string.IsNullOrEmpty(geoFind.city) ? ":\n" + geoFind.city : "");
					T_Found.gameObject.SetActive(true);
				}
				break;
				case GeoFind.Status.Error:
				{
					T_Error.gameObject.SetActive(true);
				}
				break;
			}

			if (!collider.raycastTarget)
				over.v = false;
		}
    }
}
