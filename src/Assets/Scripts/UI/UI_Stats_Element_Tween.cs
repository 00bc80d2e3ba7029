using System;
using UnityEngine;

// UI_Stats_Element whose over, down and sel states also run as values tweened between 0 and 1 (statsTween),
// for looks that fade in and out with the pointer.
public class UI_Stats_Element_Tween : UI_Stats_Element {
	[NonSerialized]
	UI_Stats_Tween _statsTween;
	public UI_Stats_Tween statsTween
	{
		get
		{
			if(_statsTween == null) {
				_statsTween = new UI_Stats_Tween();
			}
			return _statsTween;
		}
	}
	protected override void Start() {
		base.Start();
		stats.over.change += OnStatsChange;
		stats.down.change += OnStatsChange;
		stats.sel.change += OnStatsChange;
		statsTween.Set(stats, false);
	}
	protected override void OnDisable() {
		base.OnDisable();
		statsTween.Set(stats, false);
	}
	void OnStatsChange() {
		statsTween.Set(stats, isActiveAndEnabled);
	}
}
public class UI_Stats_Tween {
	public SimpleTweenValue over = new SimpleTweenValue();
	public SimpleTweenValue down = new SimpleTweenValue();
	public SimpleTweenValue sel = new SimpleTweenValue();
	public void Set(UI_Stats stats, bool tween) {
		over.Set(stats.over.v, tween);
		down.Set(stats.down.v, tween);
		sel.Set(stats.sel.v, tween);
	}
	public void Stop(bool complete) {
		over.Stop(complete);
		down.Stop(complete);
		sel.Stop(complete);
	}
}
