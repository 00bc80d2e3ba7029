using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Easing curves that map 0..1 onto 0..1, their inverses, and "fluent linear" helpers that run
/// linearly and then finish along an ease-out curve whose starting slope matches the linear part.
/// </summary>
public class EaseOne
{
	public enum Base
	{
		Linear,
		Sine,
		Expo,
	}

	public enum Ease
	{
		Linear,
		InSine,
		OutSine,
		InOutSine,
		InExpo,
		OutExpo,
		InOutExpo,
	}

	public delegate float Func(float val);

	/// <summary>
	/// Only In or Out variants come from here. InOut eases are never produced, and an unmatched
	/// Base falls back to Linear.
	/// </summary>
	public static Ease GetEaseFromBase(Base _base, bool _out)
	{
		switch(_base)
		{
		case Base.Linear: return Ease.Linear;
		case Base.Sine: return _out ? Ease.OutSine : Ease.InSine;
		case Base.Expo: return _out ? Ease.OutExpo : Ease.InExpo;
		}
		return Ease.Linear;
	}

	/// <summary>
	/// An Ease with no case here yields null, so the result is not always callable.
	/// </summary>
	public static Func GetFunc(Ease ease)
	{
		switch(ease)
		{
		case Ease.Linear: return EaseLinear;
		case Ease.InSine: return EaseInSine;
		case Ease.OutSine: return EaseOutSine;
		case Ease.InOutSine: return EaseInOutSine;
		case Ease.InExpo: return EaseInExpo;
		case Ease.OutExpo: return EaseOutExpo;
		}
		return null;
	}

	public static Func GetFuncInv(Ease ease)
	{
		switch(ease)
		{
		case Ease.Linear: return EaseLinear;
		case Ease.InSine: return EaseInSineInv;
		case Ease.OutSine: return EaseOutSineInv;
		case Ease.InOutSine: return EaseInOutSineInv;
		case Ease.InExpo: return EaseInExpoInv;
		case Ease.OutExpo: return EaseOutExpoInv;
		}
		return null;
	}

	public static Func GetFunc(Base _base, bool _out)
	{
		return GetFunc(GetEaseFromBase(_base, _out));
	}

	public static Func GetFuncInv(Base _base, bool _out)
	{
		return GetFuncInv(GetEaseFromBase(_base, _out));
	}

	public static float EaseLinear(float p) => p;

	public static float EaseInSine(float p) => 1 - Mathf.Cos(p*Mathf.PI/2);
	/// <summary>
	/// Inverse of EaseInSine. For example, p=0.5 gives acos(0.5)/(PI/2)=2/3, and
	/// EaseInSine(2/3)=0.5.
	/// </summary>
	public static float EaseInSineInv(float p) => Mathf.Acos(1-p)/(Mathf.PI/2);

	public static float EaseOutSine(float p) => Mathf.Sin(p*(Mathf.PI/2));
	public static float EaseOutSineInv(float p) => Mathf.Asin(p)/(Mathf.PI/2);

	public static float EaseInOutSine(float p) => -.5f*Mathf.Cos(Mathf.PI*p) + .5f;
	/// <summary>
	/// Inverse of EaseInOutSine. For example, p=0.5 gives acos(0)/PI=0.5.
	/// </summary>
	public static float EaseInOutSineInv(float p) => Mathf.Acos(1-2*p)/(Mathf.PI);

	public static float EaseInExpo(float p)
	{
		// At p=0 this is 2^-10, about 0.00098. The .001 snap below makes the curve start exactly
		// at 0, and the .999 snap makes it end exactly at 1.
		float res = Mathf.Pow(2f, 10f*(p-1f));
		if(res > .999f)
			return 1f;
		return res < .001f ? 0f : res;
	}
	public static float EaseInExpoInv(float p)
	{
		// Mirrors the forward snap to 0. For example, p=0.5 gives -0.1+1=0.9.
		if(p < .001)
			return 0;
		return Mathf.Log(p, 2)/10+1;
	}

	public static float EaseOutExpo(float p)
	{
		// At p=1 this is 1-2^-10, about 0.99902, so the .999 snap makes the end exactly 1.
		float res = 1f-Mathf.Pow(2f, -10f * p);
		if(res > .999f)
			return 1f;
		return res < .001f ? 0f : res;
	}
	public static float EaseOutExpoInv(float p)
	{
		// Mirrors the forward snap, and also keeps Log away from 0. For example, p=0.5 gives 0.1.
		if(p > .999)
			return 1;
		return -Mathf.Log(1-p, 2)/10;
	}

	/// <summary>
	/// Lazily filled cache, one entry per Base, written by Get_FluentLinear_XMult.
	/// </summary>
	static Dictionary<Base, float> easeOut_fluentLinear_XMult = new Dictionary<Base, float>();

	/// <summary>
	/// Gets the multiplication of time all this easing base function (_out == true) takes, so you have a consistant speed at the end of it.
	/// </summary>
	/// <returns>The fluent linear x multiplier.</returns>
	public static float Get_FluentLinear_XMult(Base _base)
	{
		// Check the dictionary first
		if(easeOut_fluentLinear_XMult.ContainsKey(_base))
			return easeOut_fluentLinear_XMult[_base];
		// Calculate
		float test = 1f/60f; // 60fps
		// Ratio of a linear step to the curve's step over one 1/60 step. Scaling the curve's
		// length by this makes its starting slope roughly 1. Linear gives 1, Sine about 0.637, and
		// Expo about 0.0167/0.109, which is about 0.153.
		float velocity = test/GetFunc(_base, true)(test);
		easeOut_fluentLinear_XMult.Add(_base, velocity);
		return velocity;
	}
	/// <summary>
	/// Identity below start=1-xMult, then the ease-out curve scaled by xMult. The y input runs to
	/// 2-xMult while x ends at 1. For Expo, start is about 0.847.
	/// </summary>
	private static float CalcEaseOut_FluentLinear_GetXOneFromYFull(Base _base, float yFull) {
		float xMult = Get_FluentLinear_XMult(_base);
		float start = 1-xMult;
		if(yFull < start)
			return yFull;
		return start + GetFunc(_base, true)(Mathf.Clamp01(yFull-start))*xMult;
	}
	/// <summary>
	/// Inverse of the method above: it turns a position x back into the y timeline.
	/// </summary>
	private static float CalcEaseOut_FluentLinear_GetYFullFromXOne(Base _base, float xOne) {
		float xMult = Get_FluentLinear_XMult(_base);
		float start = 1-xMult;
		if(xOne < start)
			return xOne;
		return start + GetFuncInv(_base, true)(Mathf.Clamp01((xOne-start)/xMult));
	}
	public static float CalcEaseOut_FluentLinear_GetXOneByAddingY(Base _base, float xStart, float yAdd)
	{
		// Converts x to y, steps a constant yAdd along y, then converts back. Motion is linear
		// until the eased tail slows it.
		return CalcEaseOut_FluentLinear_GetXOneFromYFull(_base, CalcEaseOut_FluentLinear_GetYFullFromXOne(_base, xStart)+yAdd);
	}

	/// <summary>
	/// Continuous speed example:
	/// Get percent p by multiplying by delay*fps. Then if your in the fluent area, call with p.
	/// Calculate this as p2. If not in fluent area already, multiply p2 by the fluent're _base and not 'out' version for the start.
	/// Multiply p2 by fluent length. If negative, set to zero. If your in in fluent area, set back to 1-fluent part.
	/// Set p to this and reapply your delays until you get the percent you will update with.
	/// </summary>
	/// <returns>The end value.</returns>
	/// <param name="xStart">X start.</param>
	///	<param name="yAdd">Y add.</param>
	public static float CalcEaseIn_FluentLinear_GetXOneByAddingY(Base _base, float xStart, float yAdd)
	{
		// Ease-in is the ease-out mirrored: step backwards from 1-xStart, then flip the result
		// back.
		return 1f-CalcEaseOut_FluentLinear_GetXOneFromYFull(_base, CalcEaseOut_FluentLinear_GetYFullFromXOne(_base, 1-xStart)-yAdd);
	}

	/// <summary>
	/// Same value as Get_FluentLinear_XMult(Base.Expo), about 0.153, computed once at type load.
	/// </summary>
	public static float easeOutExpo_FluentFromLinear_XMult = (1f/60f) / EaseOutExpo(1f/60f);
	public static float easeOutExpo_FluentFromLinear_RealStart = 1f - easeOutExpo_FluentFromLinear_XMult;
	/// <summary>
	/// Outputs along a curve such that gradient becomes linear at the end
	/// </summary>
	public static float EaseOutExpo_FluentFromLinear_GetXOneFromYFull(float yFull) {
		float start = 1f - easeOutExpo_FluentFromLinear_XMult;
		if(yFull < start)
			return yFull;
		return start + EaseOutExpo(Mathf.Clamp01(yFull-start))*easeOutExpo_FluentFromLinear_XMult;
	}

	public static float EaseOutExpo_FluentFromLinear_GetYFullFromXOne(float xOne) {
		float start = 1f - easeOutExpo_FluentFromLinear_XMult;
		if(xOne < start)
			return xOne;
		return start + EaseOutExpoInv(Mathf.Clamp01((xOne-start)/easeOutExpo_FluentFromLinear_XMult));
	}

	/// <summary>
	/// Continuous speed example:
	/// Get percent p by multiplying by delay*fps. Then if your in the fluent area, call with p.
	/// Calculate this as p2. If not in fluent area already, multiply p2 by easeOutExpo_FluentFromLinear_XMult for the start.
	/// Then add in xAll. Set p to this and reapply your delays until you get the percent you will update with.
	/// </summary>
	/// <returns>The end x.</returns>
	/// <param name="xStart">X start.</param>
	public static float EaseOutExpo_FluentFromLinear_GetXOneByAddingY(float xStart, float yAdd)
	{
		return EaseOutExpo_FluentFromLinear_GetXOneFromYFull(EaseOutExpo_FluentFromLinear_GetYFullFromXOne(xStart)+yAdd);
	}

	[Serializable]
	public class EaseLerp
	{
		[NonSerialized]
		public float percent = 0;
		public float duration;
		public Base easeIn = Base.Linear;
		public Base easeOut = Base.Linear;
		[NonSerialized]
		public bool finished = true;
		[NonSerialized]
		public float percentPS = 1f;
		public float easeInDuration = 1f;
		public float easeOutDuration = 1f;

		float _easeInDuration;
		float _easeOutDuration;
		float easeInPercentSize = 0;
		float easeOutPercentSize = 0;

		/// <summary>
		/// Resets easing before any update() or frame() calls
		/// </summary>
		public virtual void Reset()
		{
			// percent runs from 0 to 1. percentPS is the linear speed in percent per second.
			percent = 0;
			finished = false;
			// pSize is the time in seconds to cross 0..1 at linear speed.
			float pSize = 1/percentPS;
			// A Linear end gets no ease time, and no ease may last longer than the whole linear
			// run.
			this._easeInDuration = easeIn != Base.Linear ? this.easeInDuration : 0;
			if(this._easeInDuration > pSize)
				this._easeInDuration = pSize;
			this._easeOutDuration = easeOut != Base.Linear ? this.easeOutDuration : 0;
			if(this._easeOutDuration > pSize)
				this._easeOutDuration = pSize;
			float inMult = Get_FluentLinear_XMult(this.easeIn);
			float outMult = Get_FluentLinear_XMult(this.easeOut);
			// When both ends ease, both durations are shrunk by 1/(inMult+outMult). For example,
			// two Sine ends give 0.637+0.637=1.273, so each duration is multiplied by about 0.785.
			if(easeIn != Base.Linear && easeOut != Base.Linear && inMult+outMult > 1)
			{
				float _mult = 1/(inMult+outMult);
				this._easeInDuration *= _mult;
				this._easeOutDuration *= _mult;
			}
			easeInPercentSize = 0;
			easeOutPercentSize = 0;
			if(this.easeIn != Base.Linear)
			{
				// Fraction of percent that the ease-in covers. For example, pSize 2s with a 1s
				// Sine ease-in gives 0.5*0.637, about 0.318.
				float _in = this._easeInDuration / pSize;
				easeInPercentSize = _in * inMult;
			}
			if(this.easeOut != Base.Linear)
			{
				float _out = this._easeOutDuration / pSize;
				easeOutPercentSize = _out * outMult;
			}
			float _rem = 1 - easeInPercentSize - easeOutPercentSize;
			// Ease times plus the leftover fraction at linear speed. Continuing the example:
			// 1+0.682*2 is about 2.36s.
			this.duration = this._easeInDuration + this._easeOutDuration + _rem*pSize;
		}

		/// <summary>
		/// Use to call Update on easing properly with respect to speed, easing in/out speed, and overall duration
		/// duration and fps is ignored as the easing ignores it.
		/// It's recommended you call this until the easing is finished.
		/// If just taking advantage of easing in itself, call for no less than Mathf.CeilToInt(duration*fps) times
		/// *NOTE* Call Reset(); beforehand.
		/// </summary>
		public virtual void Frame()
		{
			if(finished)
				return;
			if(this.percentPS < 0)
			{
				Debug.LogError("EaseLerp error - percentPS should never be less than zero");
				return;
			}
			float pSize = 1/percentPS;
			if(this.percent < easeInPercentSize)
			{
				// Maps percent into the curve's local 0..1 range, advances one frame in y time,
				// then scales the result back.
				float ePercent = this._easeInDuration / pSize;
				float _p = this.percent/ePercent;
				//Now inputting percent in as xOfOne, we want to output as liner
				float _p2 = CalcEaseIn_FluentLinear_GetXOneByAddingY(easeIn, _p, Time.deltaTime/this._easeInDuration);
				this.percent = _p2*ePercent;
			}
			else if(this.percent > 1-easeOutPercentSize)
			{
				float ePercent = this._easeOutDuration / pSize;
				// Percent at which the ease-out region begins.
				float repleaced = 1f-ePercent;
				float _p = (this.percent-repleaced)/ePercent;
				//Now inputting percent in as xOfOne, we want to output as liner
				float _p2 = CalcEaseOut_FluentLinear_GetXOneByAddingY(easeOut, _p, Time.deltaTime/this._easeOutDuration);
				this.percent = repleaced + _p2*ePercent;
			}
			else
				this.percent += this.percentPS * Time.deltaTime;
			// Approximately catches float drift just short of 1, so the lerp still finishes.
			if(Mathf.Approximately(this.percent, 1) || this.percent > 1)
			{
				this.percent = 1;
				finished = true;
			}
		}

		public void CopyFrom(EaseLerp from)
		{
			this.percent = from.percent;
			this.finished = from.finished;
			this.duration = from.duration;
			this.percentPS = from.percentPS;
			this.easeIn = from.easeIn;
			this.easeOut = from.easeOut;
			this.easeInDuration = from.easeInDuration;
			this.easeOutDuration = from.easeOutDuration;
		}
	}

	[Serializable]
	public class RotationLerp : EaseLerp
	{
		public Quaternion rotation;
		Quaternion from;
		Quaternion to;
		/// <summary>
		/// Speed is derived from the angle. For example, anglePS 90 over 45 degrees gives percentPS
		/// 2, which is 0.5s.
		/// </summary>
		public void Reset(Quaternion _from, Quaternion _to)
		{
			from = _from;
			to = _to;
			rotation = _from;
			float ang = Quaternion.Angle(from, to);
			percentPS = anglePS/ang;
			Reset();
			// Must follow Reset, which clears finished. A zero angle leaves nothing to rotate.
			finished = Mathf.Approximately(ang, 0f);
		}
		public override void Frame()
		{
			if(finished)
				return;
			base.Frame();
			this.rotation = Quaternion.Slerp(from, to, this.percent);
		}
		public float anglePS = 90;
	}
}
