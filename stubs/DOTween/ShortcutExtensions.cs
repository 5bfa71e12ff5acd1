// Stand-in for DOTween's ShortcutExtensions: tweens on a Transform.
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.zero;
            return new Tweener(target, duration, () => start = target.localScale,
                p => target.localScale = start + (endValue - start) * p);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 start = Vector3.zero;
            return new Tweener(target, duration, () => start = target.localPosition, p =>
            {
                Vector3 v = start + (endValue - start) * p;
                if (snapping) v = new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
                target.localPosition = v;
            });
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0;
            return new Tweener(target, duration, () => start = target.localPosition.x, p =>
            {
                Vector3 v = target.localPosition;
                v.x = Lerp(start, endValue, p, snapping);
                target.localPosition = v;
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0;
            return new Tweener(target, duration, () => start = target.localPosition.y, p =>
            {
                Vector3 v = target.localPosition;
                v.y = Lerp(start, endValue, p, snapping);
                target.localPosition = v;
            });
        }

        // Turns each axis the short way round to the end angles.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.zero;
            Vector3 change = Vector3.zero;
            return new Tweener(target, duration, () =>
            {
                start = target.localEulerAngles;
                change = new Vector3(Mathf.DeltaAngle(start.x, endValue.x), Mathf.DeltaAngle(start.y, endValue.y),
                    Mathf.DeltaAngle(start.z, endValue.z));
            }, p => target.localEulerAngles = start + change * p);
        }

        // Moves through the waypoints in straight lines at an even speed, starting from where the target is.
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration,
            PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            // pathType, pathMode and resolution are ignored in this stub, so a CatmullRom path
            // still runs in straight lines between the waypoints, while DOTween curves it through
            // them.
            Vector3[] points = null;
            float[] lengths = null;
            float total = 0;
            return new Tweener(target, duration, () =>
            {
                points = new Vector3[path.Length + 1];
                points[0] = target.localPosition;
                path.CopyTo(points, 1);
                lengths = new float[path.Length];
                total = 0;
                for (int i = 0; i < lengths.Length; i++)
                {
                    lengths[i] = Vector3.Distance(points[i], points[i + 1]);
                    total += lengths[i];
                }
            }, p =>
            {
                float d = Mathf.Clamp01(p) * total;
                int i = 0;
                while (i < lengths.Length - 1 && d > lengths[i])
                {
                    d -= lengths[i];
                    i++;
                }
                if (lengths.Length == 0) return;
                float f = lengths[i] > 0 ? Mathf.Clamp01(d / lengths[i]) : 1;
                target.localPosition = points[i] + (points[i + 1] - points[i]) * f;
            });
        }

        // Sends every live tween of this target to its end; returns how many were completed.
        public static int DOComplete(this Component target)
        {
            int count = 0;
            foreach (Tween t in TweenManager.activeTweens.ToArray())
            {
                if (!t.active || !ReferenceEquals(t.target, target)) continue;
                t.Complete();
                count++;
            }
            return count;
        }

        static float Lerp(float start, float end, float p, bool snapping)
        {
            float v = start + (end - start) * p;
            return snapping ? Mathf.Round(v) : v;
        }
    }
}
