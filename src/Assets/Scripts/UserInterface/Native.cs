/*
 * Shows a four-column grid of twelve buttons for picking a solar body. The grid lists either the
 * whole solar system, one planet's system or the dwarfs. Set or SetFromBody stores the focus body
 * and the list type. UpdateContent runs on enable, or on Set while the view is active, and it
 * resets the preview camera and light and then refills the buttons. A button click either switches
 * the list through Set or stores the chosen body and raises OnBodySelect, and LateUpdate resizes
 * the grid cells whenever the grid rect changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ViewPlanetList : ViewConstruct
{
	public const string ID = "planetList";

	[Space(10)] public GridLayoutGroup GridUI;
	public PlanetListUIButton GridUIButtonPrefab;
	/// <summary>
	/// Focus body: it is marked as selected on refresh, and a body click stores the chosen body
	/// here before OnBodySelect is raised.
	/// </summary>
	public SolarBody body;
	/// <summary>
	/// The planet that owns body, found through SCSolarSystem.GetPlanetFromBody; its PlanetSystem
	/// fills the PlanetSystem list.
	/// </summary>
	SolarBody planet;
	ListType listType;
	public Light light;
	public Camera camera;
	RectTransform GridUIRect;
	int cellsCountX;
	int cellsCountY;
	PlanetListUIButton[] buttons;
	public UI_Stats_Element ButtonBack;
	public Action OnButtonBack;
	public Action OnBodySelect;


	/// <summary>
	/// The grid rect seen at the last resize; when the current rect differs, LateUpdate computes a
	/// new cell size.
	/// </summary>
	Rect lastUIRect;

    void Construct()
    {
    }




    #region Life Cycle

    public ViewPlanetList(string id) : base(id)
    {
        Construct();
    }
	public ViewPlanetList() : base(ID)
    {
        Construct();
    }


    #region Awake

	/// <summary>
	/// Replaces any existing children of the grid with twelve new buttons. Each closure captures
	/// its own button instance, so a click reports the button that was pressed. Four fixed columns
	/// make the grid four by three.
	/// </summary>
	void Awake()
	{
		// Clear
		foreach (Transform tr in GridUI.transform)
		{
			Destroy(tr.gameObject);
		}

		// ButtonBack
		ButtonBack.onClick += () =>
		{
			if (OnButtonBack != null) OnButtonBack();
		};

		int count = 12;
		GridUIRect = GridUI.GetComponent<RectTransform>();
		buttons = new PlanetListUIButton[count];
		for (int i = 0; i < count; i++)
		{
			PlanetListUIButton button = Instantiate(GridUIButtonPrefab);
			button.BodyCamera = camera;
			button.transform.SetParent(GridUI.transform, false);
			button.OnButtonMain += () => { ButtonMainClick(button); };
			button.OnButtonSub += () => { ButtonSubClick(button); };
			button.gameObject.SetActive(true);

			buttons[i] = button;
		}

		GridUI.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
		GridUI.constraintCount = 4; // Cells count per side



		cellsCountX = GridUI.constraintCount;
		// 12 / 4 gives 3 rows, which LateUpdate uses for the cell height.
		cellsCountY = Mathf.FloorToInt((float)count / (float)GridUI.constraintCount);
	}

	#endregion


	// Set
	public void Set(ListType _listType, SolarBody _body)
	{
		body = _body;
		planet = SCSolarSystem.GetPlanetFromBody(_body);
		listType = _listType;

		if (isActiveAndEnabled)
		{
			UpdateContent();
		}
	}
	/// <summary>
	/// Picks the list from the body's type. A moon opens its planet's system, unless that system
	/// holds a single entry, in which case the solar system list is shown. A dwarf opens the dwarf
	/// list, and any other type keeps the solar system list.
	/// </summary>
	public void SetFromBody(SolarBody _body)
	{
		body = _body;
		planet = SCSolarSystem.GetPlanetFromBody(_body);
		listType = ListType.SolarSystem;

		switch (body.type)
		{
			case SolarBody.Type.Moon:
				listType = planet.PlanetSystem.Length == 1 ? ListType.SolarSystem : ListType.PlanetSystem;
				break;
			case SolarBody.Type.Dwarf:
				listType = ListType.Dwarfs;
				break;
		}

		if (isActiveAndEnabled)
		{
			UpdateContent();
		}
	}


	protected override void OnEnable()
	{
		base.OnEnable();

		UpdateContent();
	}
    /// <summary>
    /// Refills every button from listType. The first row holds header buttons in slots 0 and 1, and
    /// bodies start at slot 4, the first cell of the second row, so a list can fill at most eight
    /// of the twelve buttons. ListType.None matches no case and leaves every button cleared.
    /// </summary>
    void UpdateContent()
	{
		Control.A.solarSystem.SunFlare.enableOcclusionByUI = false;
		Control.A.camera.Camera_Skybox.gameObject.SetActive(true);
		Control.A.camera.Camera_Stars.gameObject.SetActive(true);
		// The camera and the light share one pose, 100 units behind the origin and looking along
		// +Z.
		Vector3 pos = Vector3.forward * -100;
		Quaternion rot = Quaternion.LookRotation(Vector3.forward, Vector3.up);
		camera.transform.position = pos;
		camera.transform.rotation = rot;
		light.transform.position = pos;
		light.transform.rotation = rot;
		foreach (SolarBody s in Control.A.solarSystem.Bodies)
		{
			s.Calc.enabled = false; // Solar body must be disabled Calc component
			s.SetLayer(LayerMask.NameToLayer("Selection")); // Otherwise flare will block GestureRecognizer
			// Only the focus body stays marked as selected.
			s.Stats.sel.v = s == body;
		}
		// Clear
		foreach (PlanetListUIButton but in buttons) but.Clear();

		switch (listType)
		{
			case ListType.SolarSystem:
				buttons[0].SetTypeBody(Control.A.solarSystem.Sun, GetSchemSize(Control.A.solarSystem.Sun), true);
				buttons[1].SetTypeDwarfs(Control.A.solarSystem.Pluto, GetSchemSize(Control.A.solarSystem.Pluto));
				int idx = GridUI.constraintCount;
				foreach (SolarBody s in Control.A.solarSystem.Planets)
				{
					buttons[idx++].SetTypeBody(s, GetSchemSize(s), enableSub: true);
				}

				break;
			case ListType.PlanetSystem:
				buttons[0].SetTypeBackToSolarSystem();
				buttons[1].SetTypeBody(planet, GetSchemSize(planet), enableSub: false);

				idx = GridUI.constraintCount;
				foreach (SolarBody s in planet.PlanetSystem)
				{
					buttons[idx++].SetTypeBody(s, GetSchemSize(s), enableSub: true);
				}

				break;
			case ListType.Dwarfs:
				buttons[0].SetTypeBackToSolarSystem();

				idx = GridUI.constraintCount;
				foreach (SolarBody s in Control.A.solarSystem.Dwarfs)
				{
					buttons[idx++].SetTypeBody(s,GetSchemSize(s), true);
				}

				break;
		}
	}

    protected override void OnDisable()
	{
		base.OnDisable();
	}

	#endregion



	#region Events

	/// <summary>
	/// Clears every selection mark, then acts on the button's type. Type.SolarSystem passes Set the
	/// planet of the current focus body.
	/// </summary>
	void ButtonMainClick(PlanetListUIButton button)
	{
		foreach (SolarBody s in Control.A.solarSystem.Bodies) s.Stats.sel.v = false;
		switch (button.type)
		{
			case PlanetListUIButton.Type.SolarSystem:
				Set(ListType.SolarSystem, SCSolarSystem.GetPlanetFromBody(body));
				break;
			case PlanetListUIButton.Type.Body:
				body = button.BodyMain;
				OnBodySelect();
				break;
			case PlanetListUIButton.Type.Dwarfs:
				Set(ListType.Dwarfs, button.BodyMain);
				break;
		}
	}

	/// <summary>
	/// Sub buttons open a body's system; a system with a single entry skips the list and selects
	/// that entry directly.
	/// </summary>
	void ButtonSubClick(PlanetListUIButton button)
	{
		foreach (SolarBody s in Control.A.solarSystem.Bodies) s.Stats.sel.v = false;
		if (button.BodyMain.PlanetSystem.Length == 1)
		{
			// Go to selected body
			body = button.BodyMain.PlanetSystem[0];
			OnBodySelect();
		}
		else
		{
			Set(ListType.PlanetSystem, button.BodyMain);
		}
	}

	#endregion

	Vector3[] worldCorners = new Vector3[4];
    Vector3[] screenCorners = new Vector3[4];
    void LateUpdate()
    {
	    // The cell size is recomputed only when the grid rect or this transform has changed, not
	    // on every frame.
	    if (lastUIRect != GridUIRect.rect || transform.hasChanged)
	    {
		    lastUIRect = GridUIRect.rect;
		    transform.hasChanged = false;

		    float paddingX = GridUI.spacing.x;
		    float paddingY = GridUI.spacing.y;
    
		    float w = GridUIRect.rect.width - paddingX * 2;
		    float h = GridUIRect.rect.height - paddingY * 2;
    
		    // Example: a width of 1000 and a spacing of 10 give w = 980 and cellW = (980 - 3 * 10)
		    // / 4 = 237.5; a height of 600 gives h = 580 and cellH = (580 - 2 * 10) / 3 ≈ 186.7.
		    float cellW = (w - (GridUI.spacing.x * (cellsCountX - 1))) / cellsCountX;
		    float cellH = (h - (GridUI.spacing.y * (cellsCountY - 1))) / cellsCountY;
		    GridUI.cellSize = new Vector2(cellW, cellH);
	    }
    }

    /// <summary>
    /// Returns a scale factor for a body's button, looked up by name under the current listType, so
    /// listType must be stored before UpdateContent calls this. Names that are not listed, and
    /// every body in the Dwarfs list, fall through to 1.
    /// </summary>
    public float GetSchemSize(SolarBody body)
    {
	    if(listType == ListType.SolarSystem)
	    {
		    switch (body.name)
		    {
			    case "Sun": return 1f;
			    case "Pluto": return 0.6f;
			    case "Mercury": return 0.5f;
			    case "Venus": return 0.98f;
			    case "Earth": return 0.98f;
			    case "Mars": return 0.8f;
			    case "Jupiter": return 1f;
			    case "Saturn": return 0.92f;
			    case "Uranus": return 0.7f;
			    case "Neptune": return 0.7f;
		    }
	    }
	    else if (listType == ListType.PlanetSystem)
	    {
		    switch (body.name)
		    {
			    // Earth System
			    case "Earth": return 1f;
			    case "Moon": return 0.6f;
			    // Mars System
			    case "Mars": return 1f;
			    case "Deimos": return 0.3f;
			    case "Phobos": return 0.4f;	
			    // Jupiter System
			    case "Jupiter": return 1f;
			    case "Callisto": return 0.8f;
			    case "Europa": return 0.6f;
			    case "Ganymede": return 1f;
			    case "Io": return 0.6f;
			    // Saturn System
			    case "Saturn": return 1f;
			    case "Dione": return 0.6f;
			    case "Enceladus": return 0.4f;
			    case "Hyperion": return 0.4f;
			    case "Iapetus": return 0.6f;
			    case "Mimas": return 0.4f;
			    case "Rhea": return 0.85f;
			    case "Tethys": return 0.85f;
			    case "Titan": return 1f;
			    // Uranus System
			    case "Uranus": return 1f;
			    case "Ariel": return 0.8f;
			    case "Miranda": return 0.6f;
			    case "Oberon": return 0.9f;
			    case "Puck": return 0.4f;
			    case "Titania": return 1f;
			    case "Umbriel": return 0.8f;
			    // Neptun System
			    case "Neptune": return 1f;
			    case "Protheus": return 0.5f;
			    case "Triton": return 1f;
			    // Dwarfs
			    case "Ceres": return 1f;
			    case "Eris": return 1f;
			    case "Haumea": return 1f;
			    case "Makemake": return 1f;
			    case "Pluto": return 1f;
		    }
	    }
	    return 1f;
    }

    public enum ListType
    {
	    None,
	    SolarSystem,
	    PlanetSystem,
	    Dwarfs
    }
}
