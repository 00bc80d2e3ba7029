/*
 * Makes a clickable day cell for a calendar grid. It stores the day, month and year it shows and
 * forwards clicks with itself as the argument. Two inspector-set color schemes, Normal and Fade,
 * are copied into the inherited hover and selection color fields, and the base is then asked to
 * refresh its visual state. Start fills in default target objects and applies the current scheme,
 * and only after that wires the click handler.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UICalendarCell : TechUI_ButtonHover
{
	public delegate void CellClickDelegate( UICalendarCell cell );
	public event CellClickDelegate onCellClick = null;

	public enum Type
	{
		Normal,
		Fade
	}

	/// <summary>
	/// Each scheme has matching arrays of colors, target objects and start colors for the hover and
	/// selected states.
	/// </summary>
	public Color[] NormalHoverColor;
	public GameObject[] NormalHoverColorObjects;
	public Color[] NormalHoverColorStart;
	public Color[] NormalSelColor;
	public GameObject[] NormalSelColorObjects;
	public Color[] NormalSelColorStart;

	public Color[] FadeHoverColor;
	public GameObject[] FadeHoverColorObjects;
	public Color[] FadeHoverColorStart;
	public Color[] FadeSelColor;
	public GameObject[] FadeSelColorObjects;
	public Color[] FadeSelColorStart;
	
	public Type type = Type.Normal;

	public TextMeshProUGUI T_Day;

	/// <summary>
	/// -1 marks a cell that SetDate has not filled yet. These fields are excluded from
	/// serialization.
	/// </summary>
	[System.NonSerialized]
	public int day = -1;
	[System.NonSerialized]
	public int month = - 1;
	[System.NonSerialized]
	public int year = -1;
	
	public void SetType( Type _type ) {
		// Setting the same type again does nothing, so the base state is not refreshed for no
		// change.
		if( type == _type ) return;
		type = _type;

		UpdateType();
	}

	void CellClick() {
		if( onCellClick != null ) onCellClick( this );
	}

	public void SetDate(int _day, int _month, int _year) {
		month = _month;
		year = _year;
		day = _day;

		T_Day.text = day.ToString();
	}

	/// <summary>
	/// Swaps the whole color set at once and then calls UpdateStats, so the base re-applies colors
	/// for the current hover and selection state.
	/// </summary>
	private void UpdateType() {
		switch (type)
		{
			case Type.Normal:
				HoverColor = NormalHoverColor;
				HoverColorObjects = NormalHoverColorObjects;
				HoverColorStart = NormalHoverColorStart;
				SelColor = NormalSelColor;
				SelColorObjects = NormalSelColorObjects;
				SelColorStart = NormalSelColorStart;
				break;
			case Type.Fade:
				HoverColor = FadeHoverColor;
				HoverColorObjects = FadeHoverColorObjects;
				HoverColorStart = FadeHoverColorStart;
				SelColor = FadeSelColor;
				SelColorObjects = FadeSelColorObjects;
				SelColorStart = FadeSelColorStart;
				break;
		}
		UpdateStats();
	}

	protected override void Start()
	{
		// When no target objects are given, this cell's own object becomes the target. That
		// happens only if it has an Image and the scheme has exactly one color. The same rule
		// repeats for all four sets.
		if( NormalHoverColorObjects == null || NormalHoverColorObjects.Length == 0 ) {
			if (GetComponent<Image>() != null && NormalHoverColor != null && NormalHoverColor.Length == 1) {
				NormalHoverColorObjects = new GameObject[]{base.gameObject};
			}
		}
		
		if( NormalSelColorObjects == null || NormalSelColorObjects.Length == 0 ) {
			if (GetComponent<Image>() != null && NormalSelColor != null && NormalSelColor.Length == 1) {
				NormalSelColorObjects = new GameObject[]{base.gameObject};
			}
		}
		
		if( FadeHoverColorObjects == null || FadeHoverColorObjects.Length == 0 ) {
			if (GetComponent<Image>() != null && FadeHoverColor != null && FadeHoverColor.Length == 1) {
				FadeHoverColorObjects = new GameObject[]{base.gameObject};
			}
		}

		if( FadeSelColorObjects == null || FadeSelColorObjects.Length == 0 ) {
			if (GetComponent<Image>() != null && FadeSelColor != null && FadeSelColor.Length == 1) {
				FadeSelColorObjects = new GameObject[]{base.gameObject};
			}
		}
		
		// The defaults are filled in before base.Start so the base sees them. UpdateType runs
		// after it to apply the chosen scheme.
		base.Start();
		
		UpdateType();

		onClick += CellClick;
	}
}
