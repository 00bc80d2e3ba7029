// Stand-in for DOTween (DG.Tweening): the Ease types and their curves (DOTween's EaseManager formulas).
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear = 1, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InExpo = 17, OutExpo, InOutExpo, OutBack = 27, InOutBack
    }

    internal static class Easing
    {
        private const float Overshoot = 1.70158f, OvershootInOut = Overshoot * 1.525f;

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
                case Ease.InQuad: return x * x;
                case Ease.OutQuad: return 1f - (1f - x) * (1f - x);
                case Ease.InOutQuad: return x < 0.5f ? 2f * x * x : 1f - Pow(2f - 2f * x, 2) / 2f;
                case Ease.InCubic: return x * x * x;
                case Ease.OutCubic: return 1f - Pow(1f - x, 3);
                case Ease.InOutCubic: return x < 0.5f ? 4f * x * x * x : 1f - Pow(2f - 2f * x, 3) / 2f;
                case Ease.InExpo: return x <= 0f ? 0f : MathF.Pow(2f, 10f * x - 10f);
                case Ease.OutExpo: return x >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * x);
                case Ease.InOutExpo:
                    if (x <= 0f || x >= 1f) return x <= 0f ? 0f : 1f;
                    return x < 0.5f ? MathF.Pow(2f, 20f * x - 10f) / 2f : (2f - MathF.Pow(2f, 10f - 20f * x)) / 2f;
                case Ease.OutBack: return 1f + (Overshoot + 1f) * Pow(x - 1f, 3) + Overshoot * Pow(x - 1f, 2);
                case Ease.InOutBack:
                    return x < 0.5f
                        ? Pow(2f * x, 2) * ((OvershootInOut + 1f) * 2f * x - OvershootInOut) / 2f
                        : (Pow(2f * x - 2f, 2) * ((OvershootInOut + 1f) * (2f * x - 2f) + OvershootInOut) + 2f) / 2f;
                default: throw new ArgumentOutOfRangeException(nameof(ease), ease, "ease not in the DOTween stand-in");
            }
        }

        private static float Pow(float b, int n) => n == 2 ? b * b : b * b * b;
    }
}
