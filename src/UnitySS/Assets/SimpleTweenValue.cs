using System;
using DG.Tweening;

// A value from 0 to 1 that tweens to what Set gives it: toward 0 with duration0/ease0, toward 1 with duration1/ease1.
// change is called each time the value moves. After Unset (or before the first Set) the next Set jumps without a tween.
[Serializable]
public class SimpleTweenValue
{
	public float duration0 = 0.3f;
	public float duration1 = 0.3f;
	public Ease ease0 = Ease.OutQuad;
	public Ease ease1 = Ease.OutQuad;

	public event Action change;

	float _v;
	float target;
	bool isSet;
	Tweener tween;

	public float v
	{
		get { return _v; }
		private set
		{
			if (_v == value) return;
			_v = value;
			if (change != null) change();
		}
	}

	public void Set(bool to1, bool animate)
	{
		Set(to1 ? 1f : 0f, animate);
	}

	public void Set(float _target, bool animate)
	{
		bool wasSet = isSet;
		isSet = true;
		if (wasSet && target == _target && (tween != null || v == _target)) return;
		target = _target;
		Stop(false);
		if (!animate || !wasSet)
		{
			v = target;
			return;
		}
		bool to1 = target > v;
		tween = DOTween.To(() => v, x => v = x, target, to1 ? duration1 : duration0)
			.SetEase(to1 ? ease1 : ease0)
			.OnComplete(() => tween = null);
	}

	// complete: jump to the value the tween goes to
	public void Stop(bool complete)
	{
		if (tween != null)
		{
			Tweener t = tween;
			tween = null;
			t.Kill(complete);
		}
		if (complete && isSet) v = target;
	}

	public void Unset()
	{
		Stop(false);
		isSet = false;
	}
}
