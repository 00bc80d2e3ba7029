// Stand-in for DOTween (DG.Tweening): DOTween.To and the list of live tweens that the player loop advances each frame.
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public static class DOTween
    {
        internal static readonly List<Tween> s_Live = new List<Tween>();
        private static bool s_Hooked;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Add(new TweenerCore<float>(getter, setter, endValue, duration, (a, b, e) => a + (b - a) * e));

        private static T Add<T>(T t) where T : Tween
        {
            if (!s_Hooked)
            {
                s_Hooked = true;
                PlayerLoop.PreLateUpdate += Update; // among the Updates, as DOTween's own component
                PlayerLoop.AfterReset += s_Live.Clear;
            }
            s_Live.Add(t);
            return t;
        }

        // Tweens made during this pass start on the next frame.
        private static void Update()
        {
            foreach (Tween t in s_Live.ToArray())
                if (t.active) t.Advance(Time.deltaTime);
            s_Live.RemoveAll(t => !t.active);
        }
    }
}
