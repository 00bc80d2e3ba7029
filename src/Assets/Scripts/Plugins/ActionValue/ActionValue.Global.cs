// The older edition's files (StarsList, ControlUI_Zoombar, CanvasScalerAdvanced) name DrariFen.ActionValue<T> from
// the global namespace: the same value with its change event, joined by derivation.
[System.Serializable]
public class ActionValue<T> : DrariFen.ActionValue<T>
{
	public ActionValue(T v) : base(v)
	{
	}
}
