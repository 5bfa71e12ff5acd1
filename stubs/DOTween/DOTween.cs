// Stand-in for DOTween's static DOTween class: sequences, virtual tweens and look-ups.
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        // Tweens a virtual float from startValue to endValue, handing each value to setter.
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return new Tweener(null, duration, null, p => setter(startValue + (endValue - startValue) * p));
        }

        // The live tweens with this id (an empty list when there are none).
        public static List<Tween> TweensById(object id, bool playingOnly = false)
        {
            var list = new List<Tween>();
            foreach (Tween t in TweenManager.activeTweens)
            {
                if (!t.active || !Equals(t.id, id)) continue;
                if (playingOnly && !t.isPlaying) continue;
                list.Add(t);
            }
            return list;
        }
    }
}
