using System;
using DG.Tweening;

// A UI_Stats_Element whose over, down and sel stats also move as values from 0 to 1 (statsTween), tweened over
// tweenDuration each time the stat changes, so hover and press effects fade in and out.
public class UI_Stats_Element_Tween : UI_Stats_Element {
	public float tweenDuration = 0.2f;
	public Ease tweenEase = Ease.OutSine;
	UI_Stats_Tween _statsTween;
	public UI_Stats_Tween statsTween {
		get {
			if(_statsTween == null) {
				_statsTween = new UI_Stats_Tween(stats, tweenDuration, tweenEase);
			}
			return _statsTween;
		}
	}
}
public class UI_Stats_Tween {
	public UI_Stats_Value_Tween over;
	public UI_Stats_Value_Tween down;
	public UI_Stats_Value_Tween sel;
	public UI_Stats_Tween(UI_Stats stats, float duration, Ease ease) {
		over = new UI_Stats_Value_Tween(stats.over, duration, ease);
		down = new UI_Stats_Value_Tween(stats.down, duration, ease);
		sel = new UI_Stats_Value_Tween(stats.sel, duration, ease);
	}
	// complete: each value jumps to its stat
	public void Stop(bool complete) {
		over.Stop(complete);
		down.Stop(complete);
		sel.Stop(complete);
	}
}
public class UI_Stats_Value_Tween {
	UI_Stats_Value source;
	float duration;
	Ease ease;
	Tweener tween;
	float _v;
	public event Action change;
	public float v {
		get { return _v; }
		private set {
			if(_v == value) { return; }
			_v = value;
			if(change != null) { change(); }
		}
	}
	public UI_Stats_Value_Tween(UI_Stats_Value _source, float _duration, Ease _ease) {
		source = _source;
		duration = _duration;
		ease = _ease;
		_v = source.v ? 1f : 0f;
		source.change += Play;
	}
	void Play() {
		Stop(false);
		tween = DOTween.To(() => v, x => v = x, source.v ? 1f : 0f, duration).SetEase(ease).OnComplete(() => tween = null);
	}
	public void Stop(bool complete) {
		if(tween != null) {
			Tweener t = tween;
			tween = null;
			t.Kill(complete);
		}
		if(complete) { v = source.v ? 1f : 0f; }
	}
}
