// Stand-in for DOTween (DG.Tweening): the Ease types and their curves (DOTween's EaseManager formulas).
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear = 1, InSine, OutSine, InOutSine, OutQuad = 6, InOutQuad, OutCubic = 9, InExpo = 17, OutExpo
    }

    internal static class Easing
    {
        // x is elapsed / duration in [0, 1]
        internal static float Evaluate(Ease ease, float x)
        {
            const float hp = MathF.PI / 2f;
            switch (ease)
            {
                case Ease.Linear: return x;
                case Ease.InSine: return 1f - MathF.Cos(x * hp);
                case Ease.OutSine: return MathF.Sin(x * hp);
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * x) - 1f) / 2f;
                case Ease.OutQuad: return 1f - (1f - x) * (1f - x);
                case Ease.InOutQuad: return x < 0.5f ? 2f * x * x : 1f - Pow(2f - 2f * x, 2) / 2f;
                case Ease.OutCubic: return 1f - Pow(1f - x, 3);
                case Ease.InExpo: return x <= 0f ? 0f : MathF.Pow(2f, 10f * x - 10f);
                case Ease.OutExpo: return x >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * x);
                // An ease this stub lacks throws here, while DOTween evaluates all its many eases.
                default: throw new ArgumentOutOfRangeException(nameof(ease), ease, "ease not in the DOTween stand-in");
            }
        }

        private static float Pow(float b, int n) => n == 2 ? b * b : b * b * b;
    }
}
