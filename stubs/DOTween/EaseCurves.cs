// Stand-in for DOTween's easing: maps a tween's normalised time through the named curve.
using System;

namespace DG.Tweening
{
    internal static class EaseCurves
    {
        const float Back = 1.70158f;

        /// <summary>
        /// Back's overshoot is fixed at 1.70158, and OutElastic's period and amplitude at 0.3 and
        /// 1. DOTween lets SetEase set these values, but this stub's SetEase takes only the ease.
        /// </summary>
        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.OutCubic: { var u = t - 1f; return u * u * u + 1f; }
                case Ease.InOutQuint:
                    if (t < 0.5f) return 16f * t * t * t * t * t;
                    { var u = 2f * t - 2f; return 0.5f * u * u * u * u * u + 1f; }
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.InElastic: return 1f - OutElastic(1f - t);
                case Ease.OutElastic: return OutElastic(t);
                case Ease.InBack: return t * t * ((Back + 1f) * t - Back);
                case Ease.OutBack: { var u = t - 1f; return u * u * ((Back + 1f) * u + Back) + 1f; }
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                default: return 1f - (1f - t) * (1f - t);
            }
        }

        static float OutElastic(float t)
        {
            if (t <= 0f || t >= 1f) return t;
            const float p = 0.3f;
            return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - p / 4) * (2 * Math.PI) / p) + 1);
        }

        static float OutBounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}
