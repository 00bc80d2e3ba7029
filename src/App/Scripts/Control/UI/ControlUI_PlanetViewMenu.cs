/*
 * Drives a side menu for one solar body. It relays button clicks to public actions, shows the view
 * buttons or text blocks that match its Type, and refreshes the title and button visibility
 * whenever the body of the planet-system or planet-structure view changes. While enabled it also
 * narrows the 3D scene: UpdateSizes gives the menu half the parent width, capped at 900, stores
 * the remaining fraction in both views' widthPercent, and shifts every camera's projection so the
 * scene is drawn beside the menu. OnDisable undoes this by resetting the projections, restoring
 * widthPercent to 1 and re-enabling body selection.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ControlUI_PlanetViewMenu : MonoBehaviour
{
	public enum Type
	{
		None,
		Default,
		Structure,
		Encyclopedia
	}

	public UI_Stats_Element ButtonBack;

	public UI_Stats_Element ButtonSwitch;

	public TextMeshProUGUI T_BodyTopic;

	public TextMeshProUGUI T_BodyType;

	public GameObject ViewButtons;

	public GameObject StructureTexts;

	public GameObject EncyclopediaTexts;

	public UI_Stats_Element ButtonViewPlanetSystem;

	public UI_Stats_Element ButtonViewOrbit;

	public UI_Stats_Element ButtonViewStructure;

	public UI_Stats_Element ButtonViewEncyclopedia;

	[Space]
	public GameObject SwitchToSurfaceOrbitHolder;

	public UI_Stats_Element ButtonSwitchToSurface;

	public UI_Stats_Element ButtonSwitchToOrbit;

	public Action OnButtonBack;

	public Action OnButtonSwitch;

	public Action OnButtonViewPlanetSystem;

	public Action OnButtonViewOrbit;

	public Action OnButtonViewSurface;

	public Action OnButtonViewStructure;

	public Action OnButtonViewEncyclopedia;

	/// <summary>
	/// Starts at Default, so SetType(Default) before any other type does nothing, even if the
	/// serialized visibility of the groups differs.
	/// </summary>
	[NonSerialized]
	public Type type = Type.Default;

	[NonSerialized]
	public SolarBody Body;

	[NonSerialized]
	public SolarBody Planet;

	private RectTransform rtParent;

	private RectTransform rtSelf;

	private Rect rectParent;

	private Rect rectSelf;

	/// <summary>
	/// Share of the parent width left to the scene after the menu, recomputed by UpdateSizes; for
	/// example 0.5 when the menu takes half.
	/// </summary>
	[NonSerialized]
	public float sceneWidthPercent;

	/// <summary>
	/// Toggles the groups only when the type changes. With None all three groups are hidden,
	/// because none of the equality checks match.
	/// </summary>
	public void SetType(Type _type)
	{
		if (type != _type)
		{
			type = _type;
			ViewButtons.gameObject.SetActive(type == Type.Default);
			StructureTexts.gameObject.SetActive(type == Type.Structure);
			EncyclopediaTexts.gameObject.SetActive(type == Type.Encyclopedia);
		}
	}

	private void Awake()
	{
		ButtonBack.onClick += delegate
		{
			if (OnButtonBack != null)
			{
				OnButtonBack();
			}
		};
		ButtonSwitch.onClick += delegate
		{
			if (OnButtonSwitch != null)
			{
				OnButtonSwitch();
			}
		};
		ButtonViewPlanetSystem.onClick += delegate
		{
			if (OnButtonViewPlanetSystem != null)
			{
				OnButtonViewPlanetSystem();
			}
		};
		ButtonViewOrbit.onClick += delegate
		{
			if (OnButtonViewOrbit != null)
			{
				OnButtonViewOrbit();
			}
		};
		ButtonViewStructure.onClick += delegate
		{
			if (OnButtonViewStructure != null)
			{
				OnButtonViewStructure();
			}
		};
		ButtonViewEncyclopedia.onClick += delegate
		{
			if (OnButtonViewEncyclopedia != null)
			{
				OnButtonViewEncyclopedia();
			}
		};
		// The surface/orbit pair drives the Venus model directly instead of raising an action,
		// then refreshes which of the two buttons appears selected.
		ButtonSwitchToOrbit.onClick += delegate
		{
			SwitchVenusToSurface(false);
		};
		ButtonSwitchToSurface.onClick += delegate
		{
			SwitchVenusToSurface(true);
		};
	}

	/// <summary>
	/// Sets the Venus texture to the surface when v is true and to the orbit view when false, then
	/// syncs the toggle buttons from the model.
	/// </summary>
	private void SwitchVenusToSurface(bool v)
	{
		(Control.A.solarSystem.Venus.ModelSphere as SphereVenus).SetTextureSurface(v, false);
		UpdateVenusSurface();
	}

	/// <summary>
	/// Reads isSurface back from the model, so the button selection always reflects the model's
	/// actual state rather than the last click.
	/// </summary>
	private void UpdateVenusSurface()
	{
		bool isSurface = (Control.A.solarSystem.Venus.ModelSphere as SphereVenus).isSurface;
		ButtonSwitchToOrbit.stats.sel.v = !isSurface;
		ButtonSwitchToSurface.stats.sel.v = isSurface;
	}

	/// <summary>
	/// Takes the body from the structure view when that view is active, otherwise from the
	/// planet-system view, and resolves the body's planet. If either is null it returns early and
	/// leaves the previous title and buttons in place.
	/// </summary>
	private void OnPlanetViewBodyChange()
	{
		Body = (ControlSSS3.A.view_planetStructure.isActiveAndEnabled ? ControlSSS3.A.view_planetStructure.body.v : ControlSSS3.A.view_planetSystem.body.v);
		Planet = SCSolarSystem.GetPlanetFromBody(Body);
		if (Body == null || Planet == null)
		{
			return;
		}
		UpdateTopic();
		// A planet with moons offers the planet-system view. A planet without moons, other than
		// the Sun, offers the orbit view instead, so at most one of the two is shown.
		ButtonViewPlanetSystem.gameObject.SetActive(Planet.PlanetSystem.Length != 0);
		ButtonViewOrbit.gameObject.SetActive(Planet.PlanetSystem.Length == 0 && Planet != Control.A.solarSystem.Sun);
		ButtonViewStructure.gameObject.SetActive(Control.A.planetStructure.HasBody(Body));
		ButtonViewEncyclopedia.gameObject.SetActive(true);
		SwitchToSurfaceOrbitHolder.SetActive(Body == Control.A.solarSystem.Venus);
		if (Body == Control.A.solarSystem.Venus)
		{
			UpdateVenusSurface();
		}
	}

	private void UpdateTopic()
	{
		T_BodyTopic.text = Control.A.solarSystem.GetBodyTopic(Body);
		T_BodyType.text = Control.A.solarSystem.GetBodyTypeTopic(Body);
	}

	/// <summary>
	/// Removing each handler before adding it keeps it subscribed only once, even if OnEnable runs
	/// again without OnDisable in between.
	/// </summary>
	private void OnEnable()
	{
		ControlSSS3.A.view_planetSystem.body.change -= OnPlanetViewBodyChange;
		ControlSSS3.A.view_planetSystem.body.change += OnPlanetViewBodyChange;
		ControlSSS3.A.view_planetStructure.body.change -= OnPlanetViewBodyChange;
		ControlSSS3.A.view_planetStructure.body.change += OnPlanetViewBodyChange;
		I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateTopic;
		I2.Loc.LocalizationManager.OnLocalizeEvent += UpdateTopic;
		// Refreshes immediately, because no change event fires for the body that is already shown.
		OnPlanetViewBodyChange();
		Control.A.solarSystem.Selection.selectable = false;
		Control.A.solarSystem.Topics.DisableAll();
		UpdateSizes();
	}

	private void OnDisable()
	{
		ControlSSS3.A.view_planetSystem.body.change -= OnPlanetViewBodyChange;
		ControlSSS3.A.view_planetStructure.body.change -= OnPlanetViewBodyChange;
		I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateTopic;
		// Resetting every child camera's projection removes the horizontal offset that UpdateSizes
		// applied.
		foreach (Camera baseCamera in Control.A.camera.CamerasBase)
		{
			Camera[] childCameras = baseCamera.GetComponentsInChildren<Camera>();
			foreach (Camera camera in childCameras)
			{
				camera.ResetProjectionMatrix();
			}
		}
		ControlSSS3.A.view_planetSystem.widthPercent = 1f;
		ControlSSS3.A.view_planetStructure.widthPercent = 1f;
		Control.A.solarSystem.Selection.selectable = true;
		// Only the planet-system view gets its options refreshed, and only while it is active.
		if (ControlSSS3.A.view_planetSystem.isActiveAndEnabled)
		{
			ControlSSS3.A.view_planetSystem.options.UpdateValues();
		}
	}

	/// <summary>
	/// Caches the RectTransforms on first use and reruns UpdateSizes only when the parent or menu
	/// rect differs from the one stored at the last resize.
	/// </summary>
	private void Update()
	{
		if (rtParent == null)
		{
			rtParent = base.transform.parent.GetComponent<RectTransform>();
			rtSelf = base.transform.GetComponent<RectTransform>();
		}
		if (rectParent != rtParent.rect || rectSelf != rtSelf.rect)
		{
			UpdateSizes();
		}
	}

	/// <summary>
	/// Example: a 1600-wide parent gives a menu width of 800, a sceneWidthPercent of (1600 - 800) /
	/// 1600 = 0.5 and an x offset of 0.5. A 2400-wide parent caps the menu at 900, giving 1500 /
	/// 2400 = 0.625 and an offset of 0.375.
	/// </summary>
	private void UpdateSizes()
	{
		if (rtParent == null)
		{
			rtParent = base.transform.parent.GetComponent<RectTransform>();
			rtSelf = base.transform.GetComponent<RectTransform>();
		}
		rectParent = rtParent.rect;
		rectSelf = rtSelf.rect;
		float menuWidth = rectParent.width / 2f;
		if (menuWidth > 900f)
		{
			menuWidth = 900f;
		}
		// Updating the cached rectSelf width here lets sceneWidth below use the new menu width at
		// once.
		if (rectSelf.width != menuWidth)
		{
			rectSelf.width = menuWidth;
			rtSelf.sizeDelta = new Vector2(menuWidth, rtSelf.sizeDelta.y);
		}
		float sceneWidth = rectParent.width - rectSelf.width;
		sceneWidthPercent = sceneWidth / rectParent.width;
		ControlSSS3.A.view_planetSystem.widthPercent = sceneWidthPercent;
		ControlSSS3.A.view_planetStructure.widthPercent = sceneWidthPercent;
		List<Camera> allCameras = new List<Camera>();
		foreach (Camera baseCamera in Control.A.camera.CamerasBase)
		{
			allCameras.AddRange(baseCamera.GetComponentsInChildren<Camera>());
		}
		foreach (Camera baseCamera2 in Control.A.camera.CamerasBase)
		{
			Camera[] childCameras = baseCamera2.GetComponentsInChildren<Camera>();
			foreach (Camera camera in childCameras)
			{
				// Resetting first applies the offset to the camera's default projection instead of
				// stacking it on the previous one, so repeated calls don't accumulate.
				camera.ResetProjectionMatrix();
				Matrix4x4 projectionMatrix = camera.projectionMatrix;
				// The translation in front of the projection shifts the rendered scene along x by
				// 1 - sceneWidthPercent in normalized device coordinates.
				Matrix4x4 offset = Matrix4x4.TRS(new Vector3(1f - sceneWidthPercent, 0f, 0f), Quaternion.identity, Vector3.one);
				camera.projectionMatrix = offset * projectionMatrix;
			}
		}
	}
}
