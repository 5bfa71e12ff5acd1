// Stand-in for DOTween's Tweener: one value driven from its start to its end value.
using System;

namespace DG.Tweening
{
    public class Tweener : Tween
    {
        readonly Action startup;       // reads the start value
        readonly Action<float> apply;  // writes the value at an eased progress

        internal Tweener(UnityEngine.Object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
            easeType = Ease.OutQuad;
            DG.Tweening.Core.TweenManager.AddActive(this);
        }

        internal override void Startup()
        {
            if (startup != null) startup();
        }

        internal override void Render(float t, bool withCallbacks)
        {
            apply(EasedProgress(t));
        }
    }
}
