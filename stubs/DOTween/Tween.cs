// Stand-in for DOTween's Tween: what tweeners and sequences share (timing, loops, callbacks).
using DG.Tweening.Core;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public object id;                   // filter for DOTween.TweensById

        internal UnityEngine.Object target; // set by shortcuts: once destroyed, the tween dies
        internal float duration;            // one loop, delay excluded
        internal float delay;
        internal int loops = 1;             // -1: forever
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType;
        internal bool autoKill = true;
        internal TweenCallback onComplete;

        internal bool active = true;        // false once killed
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool startupDone;
        internal float elapsedDelay;
        internal float position;            // time played, loops included, delay excluded
        internal int completedLoops;
        internal Sequence sequenceParent;   // set while nested in a sequence

        internal float FullDuration
        {
            get
            {
                if (duration <= 0) return 0;
                return loops < 0 ? float.PositiveInfinity : duration * loops;
            }
        }

        // Takes the start values, the first time the tween is shown.
        internal abstract void Startup();

        // Shows the tween at time t of one loop (0..duration).
        internal abstract void Render(float t, bool withCallbacks);

        // Sends the tween back to its start before a loop restarts.
        internal virtual void Rewind()
        {
            Render(0, false);
        }

        // True when this tween (or one nested in it) animates a destroyed Unity object.
        internal virtual bool HasMissingTarget()
        {
            return (object)target != null && target == null;
        }

        // Moves the playhead to 'to' (loops included) and shows it. Returns true when this move completes the tween.
        internal bool Goto(float to, bool withCallbacks)
        {
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
            float full = FullDuration;
            if (to < 0) to = 0;
            if (to > full) to = full;
            bool done = to >= full;
            int loop;
            float t;
            if (duration <= 0)
            {
                loop = 0;
                t = 0;
            }
            else if (done)
            {
                loop = loops - 1;
                t = duration;
            }
            else
            {
                loop = (int)(to / duration);
                t = to - loop * duration;
            }
            // Loops passed on the way end where they should before the next one begins.
            while (completedLoops < loop)
            {
                Render(IsBackwardLoop(completedLoops) ? 0 : duration, withCallbacks);
                completedLoops++;
                if (loopType == LoopType.Restart) Rewind();
            }
            if (loop < completedLoops)
            {
                completedLoops = loop;
                Rewind();
            }
            Render(IsBackwardLoop(loop) ? duration - t : t, withCallbacks);
            position = to;
            bool justCompleted = done && !isComplete;
            isComplete = done;
            return justCompleted;
        }

        bool IsBackwardLoop(int loop)
        {
            return loopType == LoopType.Yoyo && (loop & 1) == 1;
        }

        // Eased progress 0..1 of a time within one loop.
        internal float EasedProgress(float t)
        {
            if (duration <= 0) return 1;
            return EaseManager.Evaluate(easeType, t / duration);
        }
    }
}
