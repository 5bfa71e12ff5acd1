// Stand-in for DOTween's ease equations (DG.Tweening.Core.Easing.EaseManager).
using System;

namespace DG.Tweening.Core
{
    /// <summary>
    /// Maps linear progress to eased progress for a few eases only; any other ease falls back to
    /// linear here, while DOTween computes a curve for each of its eases.
    /// </summary>
    internal static class EaseManager
    {
        const float BackOvershoot = 1.70158f;

        // Eased progress for a linear progress t in 0..1 (OutBack overshoots 1 on the way).
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InExpo:
                    return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo:
                    return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                case Ease.OutQuad:
                    return 1 - (1 - t) * (1 - t);
                case Ease.OutCubic:
                    return 1 - (1 - t) * (1 - t) * (1 - t);
                case Ease.OutQuart:
                    return 1 - (1 - t) * (1 - t) * (1 - t) * (1 - t);
                case Ease.OutBack:
                    float u = t - 1;
                    return u * u * ((BackOvershoot + 1) * u + BackOvershoot) + 1;
                default:
                    return t;
            }
        }
    }
}
