/*
 * Builds the pooled grid of body buttons used to pick planets, moons, dwarf planets or planet
 * systems, and keeps each button's caption and selection highlight current. PlanetsList does
 * nothing in LateUpdate until Init has run. Each of its CreateContent methods clears the pool and
 * table, sets contentType, lays out a grid and fills cells with Button items. A Button has a main
 * and a sub slot, and each slot shows either a rendered body or an arrow. Clicks come back through
 * onClickMain or onClickSub to PlanetsList, which either rebuilds the grid or calls the select
 * callbacks given to Init. Each frame PlanetsList pushes the view's selected element to every
 * button, and each Button rebuilds its captions when the language code changes.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using DrariFen.UI;
using TMPro;
using System;
using I2.Loc;

namespace DrariFen.SSS3.UI.Screens.Components.ViewSelectList
{
	/// <summary>
	/// One grid cell with two independent slots, main and sub. Clear hides every part of both
	/// slots, and only SetTargetMain/SetTargetSub or the arrow setters turn them back on, so a
	/// pooled button shows nothing until it is configured.
	/// </summary>
	public class Button : MonoBehaviour
	{
		[SerializeField]
		private UIButton buttonMain;
		[SerializeField]
		private UIButton buttonSub;
		[SerializeField]
		private TextMeshProUGUI topicMain;
		[SerializeField]
		private TextMeshProUGUI topicSub;
		[SerializeField]
		RenderBodyImage renderMain;
		[SerializeField]
		RenderBodyImage renderSub;
		[SerializeField]
		private GameObject arrowMainUp;
		[SerializeField]
		private GameObject arrowSubDown;

		/// <summary>
		/// Language code the captions were last built for. Clear resets it to empty, which forces
		/// LateUpdate to rebuild the captions on the first frame after the button is reused.
		/// </summary>
		private string localizedLang = "";
		[NonSerialized]
		public Element.Target targetMain = new Element.Target();
		[NonSerialized]
		public Element.Target targetSub = new Element.Target();
		[NonSerialized]
		public View view;
		/// <summary>
		/// Localization term shown as the caption instead of the body name; null or empty means the
		/// caption comes from the target.
		/// </summary>
		private string localizedPathMain;
		private string localizedPathSub;
		public Action<Button> onClickMain;
		public Action<Button> onClickSub;

		private void OnClickMain()
		{
			onClickMain?.Invoke(this);
		}

		private void OnClickSub()
		{
			onClickSub?.Invoke(this);
		}

		/// <summary>
		/// Subscribes once per instance. The pool reuses instances, so these handlers stay
		/// attached, and the onClick actions assigned by PlanetsList decide what a click does.
		/// </summary>
		private void Awake()
		{
			buttonMain.onClick += OnClickMain;
			buttonSub.onClick += OnClickSub;
		}

		/// <summary>
		/// Passes the target through CopyFrom into both the button state and the renderer instead
		/// of storing the caller's reference. No caption is set here; it appears on the next
		/// LateUpdate, because Clear left localizedLang empty.
		/// </summary>
		public void SetTargetMain(Element.Target _target, float _scale = 1, string _localizedPath = null)
		{
			targetMain.CopyFrom(_target);
			renderMain.target.CopyFrom(_target);
			renderMain.scale = _scale;
			buttonMain.gameObject.SetActive(true);
			localizedPathMain = _localizedPath;
			renderMain.gameObject.SetActive(true);
		}

		public void SetTargetSub(Element.Target _target, float _scale = 1, string _localizedPath = null)
		{
			targetSub.CopyFrom(_target);
			renderSub.target.CopyFrom(_target);
			renderSub.scale = _scale;
			buttonSub.gameObject.SetActive(true);
			localizedPathSub = _localizedPath;
			renderSub.gameObject.SetActive(true);
		}

		/// <summary>
		/// Arrow slots leave their target empty. ButtonClickMain treats an empty main target in the
		/// explore grids as the arrow back to the solar system.
		/// </summary>
		public void SetMainArrowUp(string _localizedPath = null)
		{
			buttonMain.gameObject.SetActive(true);
			arrowMainUp.gameObject.SetActive(true);
			localizedPathMain = _localizedPath;
		}

		public void SetSubArrowDown(string _localizedPath = null)
		{
			buttonSub.gameObject.SetActive(true);
			arrowSubDown.gameObject.SetActive(true);
			localizedPathSub = _localizedPath;
		}

		/// <summary>
		/// Returns the button to its blank pooled state. Both targets are emptied, every slot
		/// object is hidden, the selection highlight is turned off and localizedLang is reset, so
		/// captions are regenerated once the button is set up again.
		/// </summary>
		public void Clear()
		{
			targetMain.ClearElement();
			targetSub.ClearElement();
			buttonMain.gameObject.SetActive(false);
			buttonSub.gameObject.SetActive(false);
			topicMain.gameObject.SetActive(false);
			topicSub.gameObject.SetActive(false);
			buttonMain.sel.v = false;
			buttonSub.sel.v = false;
			renderMain.gameObject.SetActive(false);
			renderSub.gameObject.SetActive(false);
			arrowMainUp.gameObject.SetActive(false);
			arrowSubDown.gameObject.SetActive(false);
			localizedLang = "";
		}

		/// <summary>
		/// Each slot's highlight is set on its own, so main and sub can both light up if both
		/// compare equal to the target under Element.Target's == operator.
		/// </summary>
		public void UpdateSel(Element.Target target)
		{
			buttonMain.sel.v = this.targetMain == target;
			buttonSub.sel.v = this.targetSub == target;

		}

		/// <summary>
		/// Polls every frame, so captions follow language switches and are also built on the first
		/// frame after setup.
		/// </summary>
		private void LateUpdate()
		{
			if(localizedLang != LocalizationManager.CurrentLanguageCode)
			{
				UpdateLanguage();
			}
		}

		private void UpdateLanguage()
		{
			localizedLang = LocalizationManager.CurrentLanguageCode;
			// A localized path wins over the target's name. An empty result hides the caption
			// object instead of showing a blank label.
			topicMain.text = string.IsNullOrEmpty(localizedPathMain) ? GetTopicFromTarget(targetMain) : LocalizationManager.GetTranslation(localizedPathMain);
			topicMain.gameObject.SetActive(!string.IsNullOrEmpty(topicMain.text));
			topicSub.text = string.IsNullOrEmpty(localizedPathSub) ? GetTopicFromTarget(targetSub) : LocalizationManager.GetTranslation(localizedPathSub);
			topicSub.gameObject.SetActive(!string.IsNullOrEmpty(topicSub.text));
		}

		/// <summary>
		/// Prefers the localized name of the element's body. For a group target without such a body
		/// it asks the group for its key child's name; otherwise it returns an empty string, which
		/// hides the caption.
		/// </summary>
		private string GetTopicFromTarget(Element.Target target)
		{
			Element element = target.GetElementOrCreatedGroupKeyElement();
			if (element != null && element.body != null)
			{
				return element.body.GetLocalizedName();
			}
			else if (target.GetTypeValue() == Element.Target.Type.Group)
			{
				return target.GetElementGroup().GetKeyChildName(target.GetElementGroupKey());
			}
			return "";
		}
	}

	/// <summary>
	/// Needs a UITable on the same object. The table is fetched lazily in ClearItems, which is why
	/// every CreateContent method calls ClearItems before CreateGrid.
	/// </summary>
	[RequireComponent(typeof(UITable))]
	public class PlanetsList : ItemsListInstancer<Button>
	{
		/// <summary>
		/// The last selection pushed to the buttons. Comparing against it in LateUpdate limits
		/// UpdateSel calls to frames where the view's selection changed. Each CreateContent method
		/// clears it so the new buttons receive the current selection on a later frame.
		/// </summary>
		Element.Target sel = new Element.Target();
		private Action<Element.Target> onSelectPlanetExplore;
		private Action<Element.Target> onSelectPlanetSystem;

		public float bodyScaleMain = 1;
		public float bodyScaleSub = 1;

		/// <summary>
		/// Which grid is currently shown; ButtonClickMain, ButtonClickSub and GetSchemSize all
		/// branch on it.
		/// </summary>
		private ContentType contentType;
		private View view;
		private View.ElementsCategorized elements { get { return view.elementsAll; } }

		public enum ContentType
		{
			None,
			PlanetExplore_Root,
			PlanetExplore_Moons,
			PlanetExplore_Dwarfs,
			PlanetSystem
		}

		private UITable table;
		private bool initDone = false;

		protected override string poolItemName { get { return "ButtonPoolItem"; } }

		/// <summary>
		/// Only the first call takes effect; later calls with another view or other callbacks are
		/// ignored.
		/// </summary>
		public void Init(View _view, Action<Element.Target> _onSelectPlanetExplore, Action<Element.Target> _onSelectPlanetSystem)
		{
			if (initDone)
			{
				return;
			}
			initDone = true;
			view = _view;
			onSelectPlanetExplore = _onSelectPlanetExplore;
			onSelectPlanetSystem = _onSelectPlanetSystem;
		}

		/// <summary>
		/// Returns early until Init has supplied the view, because view.pointerEvents would
		/// otherwise be unavailable.
		/// </summary>
		private void LateUpdate()
		{
			if(!initDone)
			{
				return;
			}
			if (sel != view.pointerEvents.GetElementSel())
			{
				sel.CopyFrom(view.pointerEvents.GetElementSel());
				foreach (Button item in items)
				{
					item.UpdateSel(sel);
				}
			}
		}

		/// <summary>
		/// In the root grid the Pluto cell stands for all dwarf planets, and its caption is the
		/// dwarf-planet plural term. Clicking it therefore opens the dwarf grid instead of
		/// selecting Pluto.
		/// </summary>
		private void ButtonClickMain(Button button)
		{
			Element.Target target = button.targetMain;
			if (contentType == ContentType.PlanetExplore_Root && target.GetTypeValue() == Element.Target.Type.Element && target.GetElement() == view.elementsAll.bodyIDDict["pluto"])
			{
				CreateContentPlanetExplore_Dwarfs();
				return;
			}
			switch (contentType)
			{
				case ContentType.PlanetExplore_Root:
				case ContentType.PlanetExplore_Moons:
				case ContentType.PlanetExplore_Dwarfs:
					if (!target.IsEmpty()) //normal focus button
					{
						onSelectPlanetExplore(target);
					}
					else //no target, clicked button is the arrow back to the solar system
					{
						CreateContentPlanetExplore_SolarSystem();
					}
					break;
				case ContentType.PlanetSystem:
					onSelectPlanetSystem(target);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Sub slots are only filled in the root grid. For a planet with more than one moon, the
		/// sub slot is the moons arrow and opens that planet's moon grid. With exactly one moon the
		/// slot shows that moon, so targetSub is selected. The moon count is re-read from
		/// targetMain's body using the same test CreateContentPlanetExplore_SolarSystem used to
		/// fill the slot.
		/// </summary>
		private void ButtonClickSub(Button button)
		{
			if (contentType != ContentType.PlanetExplore_Root)
				return;

			Element.Target target = button.targetMain;
			if (target != null)
			{
				Body body = target.GetBody();
				if (body != null)
				{
					if (elements.moonsDict.ContainsKey(body) && elements.moonsDict[body].Count > 1)
					{
						CreateContentPlanetExplore_Moons(body.selfTarget);
					}
					else
					{
						onSelectPlanetExplore(button.targetSub);
					}
				}
			}
		}

		/// <summary>
		/// Opens the grid that contains the given target. A planet with more than one moon opens
		/// its own moon grid, a moon opens its parent planet's moon grid, and a dwarf opens the
		/// dwarf grid. Anything else falls back to the solar-system grid, including null, no body,
		/// and a planet with zero or one moon. A planet with exactly one moon therefore lands on
		/// the root grid, where that moon sits in the planet's sub slot.
		/// </summary>
		public void CreateContentPlanetExplore(Element.Target target = null)
		{
			if (target != null)
			{
				Body body = target.GetBody();
				if (body != null)
				{
					switch (body.type)
					{
						case Body.BodyType.Planet:
							if (elements.moonsDict.ContainsKey(body) && elements.moonsDict[body].Count > 1)
							{
								CreateContentPlanetExplore_Moons(target);
								return;
							}
							break;
						case Body.BodyType.Moon:
							CreateContentPlanetExplore_Moons(body.parentTarget);
							return;
						case Body.BodyType.Dwarf:
							CreateContentPlanetExplore_Dwarfs();
							return;
						default:
							break;
					}
				}
			}
			CreateContentPlanetExplore_SolarSystem();
		}

		/// <summary>
		/// Row 0 holds the first entry of the stars group in cell (0,0) and Pluto in cell (0,1).
		/// Planets then take successive cell keys starting at GetCellKey(1, 0), in the order of
		/// elements.planets. bodyIDDict must contain "pluto", and table.items must have a cell for
		/// every planet.
		/// </summary>
		private void CreateContentPlanetExplore_SolarSystem()
		{
			contentType = ContentType.PlanetExplore_Root;
			ClearItems();
			table.CreateGrid(4, 3);
			sel.ClearElement();
			Element.Target sun = new Element.Target(elements.starsGroup, 0);
			Element.Target pluto = elements.bodyIDDict["pluto"].selfTarget;
			AddButtonToCell(0, 0).SetTargetMain(sun, GetSchemSize(contentType, sun) * bodyScaleMain);
			AddButtonToCell(0, 1).SetTargetMain(pluto, GetSchemSize(contentType, pluto) * bodyScaleMain, _localizedPath: "objects/types/dwarfPlanet_plural");
			int cellKey = table.GetCellKey(1, 0);
			foreach (var planet in elements.planets)
			{
				Button cell = AddButtonToCell(cellKey);
				cell.SetTargetMain(planet.selfTarget, GetSchemSize(contentType, planet.selfTarget) * bodyScaleMain);
				if (elements.moonsDict.ContainsKey(planet))
				{
					// More than one moon gets a down arrow that opens the moon grid. Exactly one
					// moon is shown directly in the sub slot. Planets with no moonsDict entry keep
					// the sub slot hidden.
					if (elements.moonsDict[planet].Count > 1)
					{
						cell.SetSubArrowDown(_localizedPath: "objects/types/moon_plural");
					}
					else
					{
						Body firstMoon = elements.moonsDict[planet][0];
						cell.SetTargetSub(firstMoon.selfTarget, GetSchemSize(contentType, firstMoon.selfTarget) * bodyScaleSub);
					}
				}
				cellKey++;
			}
		}

		/// <summary>
		/// Lays out the arrow back to the solar system in cell (0,0) and the planet itself in
		/// (0,1). The planet's moons follow from row 1 in moonsDict order.
		/// </summary>
		private void CreateContentPlanetExplore_Moons(Element.Target planetTarget)
		{
			Body planet = planetTarget.GetBody();
			if (planet == null || planet.type != Body.BodyType.Planet)
			{
				Debug.LogError($"trying to create moons list from planet target which is not element->body->planet");
			}
			contentType = ContentType.PlanetExplore_Moons;
			ClearItems();
			table.CreateGrid(4, 3);
			sel.ClearElement();
			AddButtonToCell(0, 0).SetMainArrowUp(_localizedPath: "objects/list/solarSystem");
			AddButtonToCell(0, 1).SetTargetMain(planet.selfTarget, GetSchemSize(contentType, planet.selfTarget) * bodyScaleMain);
			if (elements.moonsDict.ContainsKey(planet))
			{
				int cellKey = table.GetCellKey(1, 0);
				foreach (var moon in elements.moonsDict[planet])
				{
					AddButtonToCell(cellKey++).SetTargetMain(moon.selfTarget, GetSchemSize(contentType, moon.selfTarget) * bodyScaleMain);
				}
			}
		}

		private void CreateContentPlanetExplore_Dwarfs()
		{
			contentType = ContentType.PlanetExplore_Dwarfs;
			ClearItems();
			table.CreateGrid(4, 3);
			sel.ClearElement();
			AddButtonToCell(0, 0).SetMainArrowUp(_localizedPath: "objects/list/solarSystem");
			int cellKey = table.GetCellKey(1, 0);
			foreach (var dwarf in elements.dwarfs)
			{
				AddButtonToCell(cellKey++).SetTargetMain(dwarf.selfTarget, GetSchemSize(contentType, dwarf.selfTarget) * bodyScaleMain);
			}
		}

		/// <summary>
		/// Lists only planets that have a moonsDict entry, packed into successive cell keys from 0,
		/// so a planet with no entry leaves no gap.
		/// </summary>
		public void CreateContentPlanetSystem()
		{
			contentType = ContentType.PlanetSystem;
			ClearItems();
			table.CreateGridWithCellSizeFromDifferentCount(3, 2, 4, 3);
			sel.ClearElement();

			int cellKey = 0;
			foreach (var planet in elements.planets)
			{
				if (elements.moonsDict.ContainsKey(planet))
				{
					Button cell = AddButtonToCell(cellKey++);
					cell.SetTargetMain(planet.selfTarget, GetSchemSize(contentType, planet.selfTarget) * bodyScaleMain);
				}
			}
		}

		/// <summary>
		/// Every button handed out by the pool gets this list's click handlers and is cleared
		/// before use, so settings from a previous grid do not carry into a new one.
		/// </summary>
		public override Button InstantiateOrCreate()
		{
			Button button = base.InstantiateOrCreate();
			button.onClickMain = ButtonClickMain;
			button.onClickSub = ButtonClickSub;
			button.Clear();
			return button;
		}

		private Button AddButtonToCell(int rowKey, int colKey)
		{
			Button scheme = AddItem();
			scheme.transform.SetParent(table.GetCell(rowKey, colKey).transform, false);
			scheme.view = view;
			return scheme;
		}

		/// <summary>
		/// Addresses the cell by its index in table.items, which is what the running cellKey
		/// counters use.
		/// </summary>
		private Button AddButtonToCell(int cellKey)
		{
			Button scheme = AddItem();
			scheme.name = "Button";
			scheme.transform.SetParent(table.items[cellKey].transform, false);
			scheme.view = view;
			return scheme;
		}

		/// <summary>
		/// Moves each button back under itemsParent and blanks it before the base clear, so no
		/// button is still a child of a table cell when table.ClearItems runs.
		/// </summary>
		public override void ClearItems()
		{
			foreach (var item in items)
			{
				item.transform.SetParent(this.itemsParent, false);
				item.Clear();
			}
			base.ClearItems();
			if (table == null)
			{
				table = this.GetComponent<UITable>();
			}
			table.ClearItems();
		}

		/// <summary>
		/// Returns a relative size factor for a body's render in the given grid, which callers
		/// multiply by bodyScaleMain or bodyScaleSub. Non-element targets and elements without a
		/// body get 1. In root and system grids, dwarfs get 0.6 and planets get a factor by id; in
		/// the moon grid, moons get a factor by id. Any id or type not listed falls through to 1.
		/// Example: Pluto in the root grid is a dwarf, so it renders at 0.6 × bodyScaleMain.
		/// </summary>
		public static float GetSchemSize(ContentType type, Element.Target target)
		{
			if (target.GetTypeValue() != Element.Target.Type.Element)
			{
				return 1.0f;
			}
			Body body = target.GetElement().body;
			if (body == null)
			{
				return 1.0f;
			}

			switch (type)
			{
				case ContentType.PlanetExplore_Root:
				case ContentType.PlanetSystem:
					switch (body.type)
					{
						case Body.BodyType.Star:
							return 1;
						case Body.BodyType.Dwarf:
							return 0.6f;
						case Body.BodyType.Moon:
							return 1;
						case Body.BodyType.Planet:
							switch (body.id)
							{
								case "mercury":
									return 0.5f;
								case "venus":
									return 0.98f;
								case "earth":
									return 0.98f;
								case "mars":
									return 0.8f;
								case "jupiter":
									return 1.00f;
								case "saturn":
									return 0.92f;
								case "uranus":
									return 0.70f;
								case "neptune":
									return 0.70f;
							}
							break;
					}
					break;
				case ContentType.PlanetExplore_Moons:
					switch (body.type)
					{
						case Body.BodyType.Star:
							break;
						case Body.BodyType.Dwarf:
							break;
						case Body.BodyType.Moon:
							switch (body.id)
							{
								case "moon":
									return 0.60f;
								case "deimos":
									return 0.30f;
								case "phobos":
									return 0.40f;
								case "callisto":
									return 0.80f;
								case "europa":
									return 0.60f;
								case "ganymede":
									return 1.00f;
								case "io":
									return 0.60f;
								case "dione":
									return 0.60f;
								case "enceladus":
									return 0.40f;
								case "hyperion":
									return 0.40f;
								case "iapetus":
									return 0.60f;
								case "mimas":
									return 0.40f;
								case "rhea":
									return 0.85f;
								case "tethys":
									return 0.85f;
								case "titan":
									return 1.00f;
								case "ariel":
									return 0.80f;
								case "miranda":
									return 0.60f;
								case "oberon":
									return 0.90f;
								case "puck":
									return 0.40f;
								case "titania":
									return 1.00f;
								case "umbriel":
									return 0.80f;
								case "protheus":
									return 0.50f;
								case "triton":
									return 1.00f;
							}
							break;
						case Body.BodyType.Planet:
							return 1;
					}
					break;
				case ContentType.PlanetExplore_Dwarfs:
					switch (body.id)
					{
						case "ceres":
							return 1;
						case "eris":
							return 1;
						case "haumea":
							return 1;
						case "makemake":
							return 1;
						case "pluto":
							return 1;
					}
					break;
			}

			return 1;
		}
	}
}
