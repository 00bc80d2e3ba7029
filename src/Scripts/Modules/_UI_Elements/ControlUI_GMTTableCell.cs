/*
 * A cell of the GMT table. It holds one offset value and, when its inherited click fires, passes
 * itself to onCellClick, which the table assigns.
 */
using TMPro;

public class ControlUI_GMTTableCell : TechUI_ButtonHover
{
	public TextMeshProUGUI topic;
	public float value;
	
	public delegate void OnCellClickDelegate(ControlUI_GMTTableCell cell);
	public OnCellClickDelegate onCellClick;

	public void SetValue(float _value)
	{
		value = _value;
    }

	void Awake()
	{
		onClick += OnClick;
    }

	void OnClick()
	{
		if(onCellClick!=null)onCellClick(this);
    }
}
