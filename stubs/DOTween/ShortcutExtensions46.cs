// Stand-in for DOTween's ShortcutExtensions46: tweens on UI (CanvasGroup, Graphic, Text).
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = 0;
            return new Tweener(target, duration, () => start = target.alpha,
                p => target.alpha = start + (endValue - start) * p);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float start = 0;
            return new Tweener(target, duration, () => start = target.color.a, p =>
            {
                Color c = target.color;
                c.a = start + (endValue - start) * p;
                target.color = c;
            });
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            Color start = Color.white;
            return new Tweener(target, duration, () => start = target.color, p => target.color = new Color(
                start.r + (endValue.r - start.r) * p, start.g + (endValue.g - start.g) * p,
                start.b + (endValue.b - start.b) * p, start.a + (endValue.a - start.a) * p));
        }

        // Types endValue out over the duration, over what the text held when the tween started.
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true,
            ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // scrambleMode and scrambleChars are ignored in this stub, so places not yet typed
            // never show random characters, as DOTween shows them when scrambleMode is not None.
            string start = "";
            string end = endValue ?? "";
            return new Tweener(target, duration, () => start = target.text ?? "",
                p => target.text = TypedText(start, end, p, richTextEnabled));
        }

        // The first part of 'end' that progress p has reached, then the rest of 'start'; at the end, 'end' itself.
        // With rich text, tags are never cut or counted, and tags left open are closed.
        static string TypedText(string start, string end, float p, bool richText)
        {
            int visible = 0;
            for (int i = 0; i < end.Length; i++)
            {
                int close = richText && end[i] == '<' ? end.IndexOf('>', i) : -1;
                if (close > 0) i = close;
                else visible++;
            }
            int count = Mathf.RoundToInt(Mathf.Clamp01(p) * visible);
            if (count >= visible) return end;

            var sb = new StringBuilder();
            var open = new List<string>();
            int shown = 0;
            for (int i = 0; i < end.Length && shown < count; i++)
            {
                int close = richText && end[i] == '<' ? end.IndexOf('>', i) : -1;
                if (close > 0)
                {
                    string tag = end.Substring(i, close - i + 1);
                    sb.Append(tag);
                    if (tag.StartsWith("</"))
                    {
                        if (open.Count > 0) open.RemoveAt(open.Count - 1);
                    }
                    else
                    {
                        string name = tag.Substring(1, tag.Length - 2);
                        int cut = name.IndexOfAny(new[] { '=', ' ' });
                        open.Add(cut >= 0 ? name.Substring(0, cut) : name);
                    }
                    i = close;
                    continue;
                }
                sb.Append(end[i]);
                shown++;
            }
            for (int k = open.Count - 1; k >= 0; k--) sb.Append("</").Append(open[k]).Append('>');
            if (count < start.Length) sb.Append(start, count, start.Length - count);
            return sb.ToString();
        }
    }
}
