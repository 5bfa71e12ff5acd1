// Stand-in for DOTween's TweenExtensions: control of a running tween.
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        // Sends the tween to its end and fires OnComplete (no effect with infinite loops).
        public static void Complete(this Tween t)
        {
            TweenManager.Complete(t);
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            TweenManager.Kill(t, complete);
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active && t.sequenceParent == null) t.isPlaying = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t.active && t.sequenceParent == null) t.isPlaying = false;
            return t;
        }
    }
}
