// Stand-in for DOTween (DG.Tweening): Tween, Tweener and the extension methods that set them up and kill them.
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal float duration, delay;
        internal double elapsed, elapsedDelay;
        internal Ease ease = Ease.OutQuad; // DOTween's default ease
        internal bool active = true, started;
        internal TweenCallback onComplete;
        internal object target;

        internal abstract void Startup();
        internal abstract void Apply(float easedPosition, bool done);

        internal void Advance(float dt)
        {
            if (target is Object o && o == null) { active = false; return; } // the target was destroyed
            if (elapsedDelay < delay - 1e-5)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay - 1e-5) return;
                dt = (float)Math.Max(0.0, elapsedDelay - delay); // what is left of the frame after the delay
            }
            elapsed = Math.Min(elapsed + dt, duration);
            Goto(elapsed >= duration - 1e-5);
        }

        internal void Goto(bool done)
        {
            if (done) elapsed = duration;
            try
            {
                if (!started) { started = true; Startup(); }
                Apply(duration > 0f ? Easing.Evaluate(ease, (float)(elapsed / duration)) : 1f, done);
            }
            catch (Exception e) // safe mode: a tween whose target is gone is killed
            {
                Debug.LogWarning("DOTween: a tween's getter or setter failed and the tween was killed: " + e.Message);
                active = false;
                return;
            }
            if (!done) return;
            active = false; // auto-kill
            onComplete?.Invoke();
        }
    }

    public abstract class Tweener : Tween { }

    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> m_Getter;
        private readonly DOSetter<T> m_Setter;
        private readonly Func<T, T, float, T> m_Lerp;
        private readonly T m_End;
        private T m_Start;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            m_Getter = getter; m_Setter = setter; m_End = endValue; m_Lerp = lerp;
            target = setter.Target; // the component whose method or lambda sets the value, as a shortcut's target
            this.duration = Math.Max(0f, duration);
        }

        internal override void Startup() => m_Start = m_Getter();
        internal override void Apply(float e, bool done) => m_Setter(done ? m_End : m_Lerp(m_Start, m_End, e));
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null && !t.started) t.delay = Math.Max(0f, delay); return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        // complete: jump to the end value (OnComplete fires) before the kill
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete) t.Goto(true);
            t.active = false;
            DOTween.s_Live.Remove(t);
        }
    }
}
