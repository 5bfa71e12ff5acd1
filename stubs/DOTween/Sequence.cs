// Stand-in for DOTween's Sequence: a timeline of nested tweens, intervals and callbacks.
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        // One entry of the timeline: a nested tween or a callback, at its start time.
        internal class Item
        {
            public float start;
            public float end;
            public Tween tween;
            public TweenCallback callback;
            public int order;
        }

        internal readonly List<Item> items = new List<Item>();
        float lastTime = -1;   // timeline time last shown; -1 before the first render

        internal Sequence()
        {
            easeType = Ease.Linear;
            TweenManager.AddActive(this);
        }

        /// <summary>
        /// Nothing is checked here; DOTween refuses to add a tween that is already nested in a
        /// Sequence, or to add to a Sequence that has already started, and logs an error instead.
        /// </summary>
        internal void AddTween(float atPosition, Tween t)
        {
            TweenManager.RemoveActive(t);
            t.sequenceParent = this;
            if (t.loops < 0) t.loops = 1;   // a nested tween cannot loop forever
            float span = t.delay + t.duration * t.loops;
            items.Add(new Item { start = atPosition, end = atPosition + span, tween = t, order = items.Count });
            if (atPosition + span > duration) duration = atPosition + span;
        }

        internal void AddCallback(float atPosition, TweenCallback callback)
        {
            items.Add(new Item { start = atPosition, end = atPosition, callback = callback, order = items.Count });
            if (atPosition > duration) duration = atPosition;
        }

        internal override void Startup()
        {
            // Later starts play after earlier ones; equal starts keep the order they were added in.
            items.Sort((a, b) => a.start != b.start ? a.start.CompareTo(b.start) : a.order.CompareTo(b.order));
        }

        internal override bool HasMissingTarget()
        {
            foreach (var item in items)
            {
                if (item.tween != null && item.tween.HasMissingTarget()) return true;
            }
            return false;
        }

        internal override void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                Tween t = items[i].tween;
                if (t != null && t.startupDone)
                {
                    t.Goto(0, false);
                    t.isComplete = false;
                }
            }
            lastTime = -1;
        }

        internal override void Render(float t, bool withCallbacks)
        {
            // The sequence's own ease bends its timeline (Linear by default).
            float time = duration > 0 ? EasedProgress(t) * duration : 0;
            if (time < 0) time = 0;
            if (time > duration) time = duration;

            if (time >= lastTime)
            {
                foreach (var item in items)
                {
                    if (item.start > time) break;
                    if (item.callback != null)
                    {
                        if (withCallbacks && item.start > lastTime) TweenManager.Fire(item.callback);
                        continue;
                    }
                    if (item.end <= lastTime && item.tween.isComplete) continue;
                    RenderNested(item, time, withCallbacks);
                }
            }
            else
            {
                // Going back: nested tweens return to where the timeline now is, without callbacks.
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    var item = items[i];
                    if (item.tween == null || !item.tween.startupDone || item.start > lastTime) continue;
                    item.tween.isComplete = false;
                    RenderNested(item, time, false);
                }
            }
            lastTime = time;
        }

        static void RenderNested(Item item, float time, bool withCallbacks)
        {
            Tween t = item.tween;
            float local = time - item.start - t.delay;
            if (local < 0)
            {
                if (!t.startupDone) return;
                local = 0;
            }
            if (t.Goto(local, withCallbacks) && withCallbacks) TweenManager.Fire(t.onComplete);
        }

        internal void KillNested()
        {
            foreach (var item in items)
            {
                if (item.tween == null) continue;
                item.tween.active = false;
                if (item.tween is Sequence s) s.KillNested();
            }
        }
    }
}
