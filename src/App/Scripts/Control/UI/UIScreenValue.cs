/*
 * Stores a UIScreen and raises change only when an assignment differs from the current value.
 */
using static ControlUI;
using System;

public class UIScreenValue
{
	private UIScreen _v;

	public event Action change;

	public UIScreen v
	{
		get
		{
			return _v;
		}
		set
		{
			if (_v != value)
			{
				_v = value;
				if (this.change != null)
				{
					this.change();
				}
			}
		}
	}
}
