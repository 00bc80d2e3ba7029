/*
 * Sits beside a DSO and supplies its Messier number, its localized names and a particle that draws
 * it. FinalizeView puts that particle at the DSO's view position facing the camera, scales it
 * against the default quad size, and reports a pointer hit whose strength falls with screen
 * distance. Quad size and which objects the pointer may find come from a MessierData in the
 * parents, which is looked up once.
 */
namespace DrariFen.DeepSpace
{
	using I2.Loc;
	using UnityEngine;

	/// <summary>
	/// Messier catalogue data of a DSO (component beside the DSO): its number, common name and the particle (quad) that shows it
	/// </summary>
	public class MessierObject : MonoBehaviour
	{
		public int messierID;
		public bool isMajor;
		/// <summary>
		/// Undefined, like any value without a case below, gives an empty override type path.
		/// </summary>
		public MessierType messierTypeOverride = MessierType.Undefined;

		[SerializeField] ModelParticle _particle;

		DSO _dso;
		public DSO dso { get { if (_dso == null) _dso = GetComponent<DSO>(); return _dso; } }

		MessierData _data;
		bool dataFindDone;
		public MessierData data
		{
			get
			{
				// The flag stops a missing MessierData from being searched for again on every
				// access.
				if (!dataFindDone)
				{
					dataFindDone = true;
					_data = GetComponentInParent<MessierData>();
				}
				return _data;
			}
		}

		public ModelParticle particle
		{
			get
			{
				if (_particle == null)
				{
					// The second branch makes the object at the scene root, so SetParent with
					// false attaches it here and keeps its local values.
					if (Prefabs.A != null && Prefabs.A.particle != null) _particle = Instantiate(Prefabs.A.particle, transform);
					else _particle = new GameObject().AddComponent<ModelParticle>();
					_particle.transform.SetParent(transform, false);
					_particle.name = "Particle";
				}
				return _particle;
			}
		}

		public bool enableFindingPointer
		{
			get
			{
				// Without a MessierData, only major objects can be found by the pointer.
				MessierData.EnableFindingPointerObject enable = data != null ? data.enableFindingPointerObject : MessierData.EnableFindingPointerObject.Major;
				return enable == MessierData.EnableFindingPointerObject.All || (enable == MessierData.EnableFindingPointerObject.Major && isMajor);
			}
		}

		#region Localization
		/// <summary>
		/// The translated common name is cached and fetched again only when the current language
		/// code differs from the one it was made for.
		/// </summary>
		string localizedLang = "";
		string localizedCommonName = "";

		public string GetLocalizedMessierIDName()
		{
			return "M" + messierID;
		}

		public string GetLocalizedCommonNamePath()
		{
			return "objects/list/messier/" + messierID;
		}

		public string GetLocalizedCommonName()
		{
			if (localizedLang != LocalizationManager.CurrentLanguageCode)
			{
				localizedLang = LocalizationManager.CurrentLanguageCode;
				localizedCommonName = LocalizationManager.GetTranslation(GetLocalizedCommonNamePath());
				// A missing translation is stored as empty, so the combined name falls back to the
				// number alone. For example, messierID 31 gives "M31".
				if (localizedCommonName == null) localizedCommonName = "";
			}
			return localizedCommonName;
		}

		public string GetLocalizedNameCombined()
		{
			string commonName = GetLocalizedCommonName();
			return string.IsNullOrEmpty(commonName) ? GetLocalizedMessierIDName() : GetLocalizedMessierIDName() + " " + commonName;
		}

		public string GetLocalizedMessierOverrideTypePath()
		{
			switch (messierTypeOverride)
			{
				case MessierType.DoubleStar: return "objects/types/dso/doubleStar";
				case MessierType.Asterism: return "objects/types/dso/asterism";
				case MessierType.StarCloud: return "objects/types/dso/starCloud";
			}
			return "";
		}
		#endregion Localization

		/// <summary>
		/// Shows the DSO as its particle at the view position (instead of the DSO's own transform) and hits it for the pointer
		/// </summary>
		public void FinalizeView(DSO dso)
		{
			View view = dso.view;
			ViewGroup viewGroup = dso.viewGroup;
			ModelParticle particle = this.particle;

			dso.gameObject.layer = viewGroup.layer;
			particle.gameObject.layer = viewGroup.layer;

			dso._transformScale = 1f;
			dso._transformPosition = -dso.viewPosition.GetVector(viewGroup.space);

			particle.transform.position = dso._transformPosition;
			particle.transform.rotation = viewGroup.camera.transform.rotation;
			// The scale is a ratio to the default quad size. A MessierData quadSizeDef twice the
			// default gives 2; with no MessierData it is 1.
			particle.scale = (data != null ? data.quadSizeDef : ModelParticle.quadSizeDef) / ModelParticle.quadSizeDef;
			particle.gameObject.SetActive(true);
			particle.FinalizeTransform(view);

			// A hit is tested only while the view listens for elements, this object may be found
			// by the pointer, and it is on screen.
			if (view.pointerEvents.listeningElements && enableFindingPointer && Element.CheckOnScreen(view, dso.viewPosition, dso.radius))
			{
				Vector2 center = viewGroup.camera.WorldToScreenPoint(dso._transformPosition);
				// The distance is a fraction of screen height. The hit strength falls linearly
				// from 1 at the centre to 0 at hitScreenPercent. For example, with 0.05 and a
				// distance of 0.02 it is 0.6.
				float dist = Vector2.Distance(center, view.pointerEvents.position) / Screen.height;
				if (dist <= view.hitScreenPercent) view.pointerEvents.ProcessElementHit(dso, 1f - dist / view.hitScreenPercent);
			}
		}
	}
}
