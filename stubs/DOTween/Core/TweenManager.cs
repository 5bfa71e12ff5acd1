// Stand-in for DOTween's TweenManager: the live tweens, advanced each frame by DOTweenComponent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    internal static class TweenManager
    {
        internal static readonly List<Tween> activeTweens = new List<Tween>();
        static DOTweenComponent component;

        internal static void AddActive(Tween t)
        {
            if (component == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                component = go.AddComponent<DOTweenComponent>();
            }
            activeTweens.Add(t);
        }

        internal static void RemoveActive(Tween t)
        {
            activeTweens.Remove(t);
        }

        // Advances every playing tween by deltaTime; completed tweens fire OnComplete and, with auto-kill, die.
        internal static void Update(float deltaTime)
        {
            Tween[] tweens = activeTweens.ToArray();
            foreach (Tween t in tweens)
            {
                if (!t.active || !t.isPlaying || t.isComplete) continue;
                if (t.HasMissingTarget())
                {
                    Despawn(t);
                    continue;
                }
                float dt = deltaTime;
                if (t.elapsedDelay < t.delay)
                {
                    t.elapsedDelay += dt;
                    if (t.elapsedDelay < t.delay) continue;
                    dt = t.elapsedDelay - t.delay;
                    t.elapsedDelay = t.delay;
                }
                bool completed;
                try
                {
                    completed = t.Goto(t.position + dt, true);
                }
                catch (Exception e)
                {
                    // Safe mode: a tween whose target fails is killed instead of stopping the others.
                    Debug.LogWarning("DOTween: a tween was killed because its target failed: " + e);
                    Despawn(t);
                    continue;
                }
                if (completed) OnCompleted(t);
            }
        }

        // Jumps to the end; a sequence's nested callbacks are skipped, its own OnComplete fires.
        internal static void Complete(Tween t)
        {
            if (!t.active || t.sequenceParent != null || t.loops < 0 || t.isComplete) return;
            if (t.HasMissingTarget())
            {
                Despawn(t);
                return;
            }
            if (t.Goto(t.FullDuration, false)) OnCompleted(t);
        }

        internal static void Kill(Tween t, bool complete)
        {
            if (!t.active || t.sequenceParent != null) return;
            if (complete) Complete(t);
            Despawn(t);
        }

        static void OnCompleted(Tween t)
        {
            Fire(t.onComplete);
            if (t.autoKill) Despawn(t);
        }

        static void Despawn(Tween t)
        {
            if (!t.active) return;
            t.active = false;
            t.isPlaying = false;
            if (t is Sequence s) s.KillNested();
            activeTweens.Remove(t);
        }

        // Runs a callback; an exception in it is logged and the tweens go on.
        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // The component is gone (e.g. the world was torn down): its tweens go with it.
        internal static void Clear(DOTweenComponent from)
        {
            if (from != component) return;
            foreach (Tween t in activeTweens)
            {
                t.active = false;
                if (t is Sequence s) s.KillNested();
            }
            activeTweens.Clear();
            component = null;
        }
    }
}
