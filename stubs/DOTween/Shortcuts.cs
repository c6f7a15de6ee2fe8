// Stand-in for DOTween's shortcut extensions (DG.Tweening): DO... tweens on Transform, RectTransform, UI graphics, SpriteRenderer.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ---- Transform

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            // DOTween's DOMove, DOLocalMove, DOLocalMoveX and DOLocalMoveY also take an optional
            // snapping flag; these stub versions have no such argument and never round.
            return new Tweener(target, duration, () =>
            {
                Vector3 s = target.position;
                return e => target.position = s + (endValue - s) * e;
            });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 s = target.localPosition;
                return e => target.localPosition = s + (endValue - s) * e;
            });
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float s = target.localPosition.x;
                return e => { Vector3 p = target.localPosition; p.x = s + (endValue - s) * e; target.localPosition = p; };
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float s = target.localPosition.y;
                return e => { Vector3 p = target.localPosition; p.y = s + (endValue - s) * e; target.localPosition = p; };
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 s = target.localScale;
                return e => target.localScale = s + (endValue - s) * e;
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float s = target.localScale.x;
                return e => { Vector3 v = target.localScale; v.x = s + (endValue - s) * e; target.localScale = v; };
            });
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float s = target.localScale.y;
                return e => { Vector3 v = target.localScale; v.y = s + (endValue - s) * e; target.localScale = v; };
            });
        }

        public static Tweener DOScaleZ(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float s = target.localScale.z;
                return e => { Vector3 v = target.localScale; v.z = s + (endValue - s) * e; target.localScale = v; };
            });
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 s = target.localEulerAngles;
                Vector3 change = RotationChange(s, endValue, mode);
                return e => target.localEulerAngles = s + change * e;
            });
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 s = target.eulerAngles;
                Vector3 change = RotationChange(s, endValue, mode);
                return e => target.eulerAngles = s + change * e;
            });
        }

        // Fast: the shortest way on each axis; FastBeyond360: the whole difference, so extra turns are played.
        static Vector3 RotationChange(Vector3 start, Vector3 end, RotateMode mode)
        {
            Vector3 change = end - start;
            if (mode == RotateMode.Fast)
            {
                change.x = Shortest(change.x);
                change.y = Shortest(change.y);
                change.z = Shortest(change.z);
            }
            return change;
        }

        static float Shortest(float degrees)
        {
            degrees %= 360f;
            if (degrees > 180f) degrees -= 360f;
            if (degrees < -180f) degrees += 360f;
            return degrees;
        }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Quaternion s = target.localRotation;
                return e =>
                {
                    float x = s.x + (endValue.x - s.x) * e, y = s.y + (endValue.y - s.y) * e;
                    float z = s.z + (endValue.z - s.z) * e, w = s.w + (endValue.w - s.w) * e;
                    float len = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
                    target.localRotation = new Quaternion(x / len, y / len, z / len, w / len);
                };
            });
        }

        // DOTween's shake: vibrato * duration jumps to random points around the start (in the XY plane), each
        // leaving at an angle about opposite to the previous one, shrinking when fadeOut, the last back at the start.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Tweener tweener = null;
            tweener = new Tweener(target, duration, () =>
            {
                Vector3 s = target.localPosition;
                int count = Math.Max(2, (int)(vibrato * duration));
                float[] times = new float[count];
                float sum = 0f;
                for (int i = 0; i < count; i++)
                {
                    times[i] = fadeOut ? duration * (i + 1) / count : duration / count;
                    sum += times[i];
                }
                Vector3[] points = new Vector3[count + 1];
                points[0] = s;
                float magnitude = strength;
                float angle = UnityEngine.Random.Range(0f, 360f);
                for (int i = 0; i < count; i++)
                {
                    times[i] *= duration / sum;
                    if (i == count - 1)
                    {
                        points[i + 1] = s;
                        break;
                    }
                    if (i > 0) angle = angle - 180f + UnityEngine.Random.Range(-randomness, randomness);
                    double rad = angle * Math.PI / 180.0;
                    points[i + 1] = s + new Vector3((float)Math.Cos(rad) * magnitude, (float)Math.Sin(rad) * magnitude, 0f);
                    if (fadeOut) magnitude -= strength / count;
                }
                return f =>
                {
                    float t = f * duration;
                    int i = 0;
                    while (i < count - 1 && t > times[i])
                    {
                        t -= times[i];
                        i++;
                    }
                    float e = EaseCurve.Evaluate(tweener.ease, times[i] > 0f ? Math.Min(t / times[i], 1f) : 1f);
                    Vector3 p = points[i] + (points[i + 1] - points[i]) * e;
                    target.localPosition = snapping ? Snap(p) : p;
                };
            });
            tweener.easeInside = true;
            return tweener;
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.KillTarget(target, complete);
        }

        // ---- RectTransform

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, duration, () =>
            {
                Vector2 s = target.anchoredPosition;
                return e =>
                {
                    Vector2 p = s + (endValue - s) * e;
                    target.anchoredPosition = snapping ? new Vector2(Round(p.x), Round(p.y)) : p;
                };
            });
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, duration, () =>
            {
                float s = target.anchoredPosition.x;
                return e =>
                {
                    Vector2 p = target.anchoredPosition;
                    p.x = s + (endValue - s) * e;
                    if (snapping) p.x = Round(p.x);
                    target.anchoredPosition = p;
                };
            });
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            // Unlike DOTween's DOAnchorPosY, which has an optional snapping flag like
            // DOAnchorPosX, this one has none.
            return new Tweener(target, duration, () =>
            {
                float s = target.anchoredPosition.y;
                return e => { Vector2 p = target.anchoredPosition; p.y = s + (endValue - s) * e; target.anchoredPosition = p; };
            });
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, duration, () =>
            {
                Vector2 s = target.sizeDelta;
                return e =>
                {
                    Vector2 v = s + (endValue - s) * e;
                    target.sizeDelta = snapping ? new Vector2(Round(v.x), Round(v.y)) : v;
                };
            });
        }

        // ---- UI graphics

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float s = target.color.a;
                return e => { Color c = target.color; c.a = s + (endValue - s) * e; target.color = c; };
            });
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Color s = target.color;
                return e => target.color = LerpColor(s, endValue, e);
            });
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            endValue = Math.Min(Math.Max(endValue, 0f), 1f);
            return new Tweener(target, duration, () =>
            {
                float s = target.fillAmount;
                return e => target.fillAmount = s + (endValue - s) * e;
            });
        }

        // Types endValue out over the text it starts from (ScrambleMode.None: no scrambled characters).
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true,
            ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // The stub ignores richTextEnabled, scrambleMode and scrambleChars, so rich-text tags
            // are typed out character by character. DOTween skips over such tags when
            // richTextEnabled is true.
            return new Tweener(target, duration, () =>
            {
                string s = target.text;
                return e =>
                {
                    int n = Math.Min(Math.Max((int)Math.Round(endValue.Length * e), 0), endValue.Length);
                    target.text = endValue.Substring(0, n) + (n < s.Length ? s.Substring(n) : "");
                };
            });
        }

        // ---- SpriteRenderer

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float s = target.color.a;
                return e => { Color c = target.color; c.a = s + (endValue - s) * e; target.color = c; };
            });
        }

        // ---- helpers

        static Color LerpColor(Color a, Color b, float e)
        {
            return new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
        }

        static float Round(float v)
        {
            return (float)Math.Round(v);
        }

        static Vector3 Snap(Vector3 v)
        {
            return new Vector3(Round(v.x), Round(v.y), Round(v.z));
        }
    }
}
