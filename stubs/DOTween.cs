// Stand-in for the DOTween tweening library (namespace DG.Tweening): the DO... shortcuts the game
// calls, Tween/Tweener with their chained settings, and a manager ticked by the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InSine,
        InOutSine,
        InCubic,
        InOutExpo,
        OutBack
    }

    public enum ScrambleMode
    {
        None,
        Numerals
    }

    // A running tween: after its delay it reads its start value, then moves to the end value over
    // its duration (scaled by timeScale), calls OnComplete once and is removed.
    public class Tween
    {
        public float timeScale = 1f;

        internal readonly object target;
        internal readonly float duration;
        internal float delay;
        /// <summary>
        /// Tweens default to Linear here, whereas DOTween's own default ease is OutQuad, so a tween
        /// without SetEase moves at a constant rate instead of slowing towards its end.
        /// </summary>
        internal Ease ease = Ease.Linear;
        internal TweenCallback onComplete;
        internal TweenCallback onUpdate;
        internal bool paused;
        internal bool killed;

        // Reads the start value and returns the setter that takes the progress (0..1).
        private readonly Func<Action<float>> begin;
        private Action<float> apply;
        private float elapsed;

        internal Tween(object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            TweenManager.Add(this);
        }

        public void Kill(bool complete = false)
        {
            if (killed)
            {
                return;
            }
            if (complete)
            {
                Finish();
                return;
            }
            killed = true;
            TweenManager.Remove(this);
        }

        internal bool TargetDestroyed()
        {
            UnityEngine.Object obj = target as UnityEngine.Object;
            return !ReferenceEquals(obj, null) && obj == null;
        }

        internal void Advance(float deltaTime)
        {
            float step = deltaTime * timeScale;
            if (delay > 0f)
            {
                delay -= step;
                if (delay > 0f)
                {
                    return;
                }
                step = -delay;
                delay = 0f;
            }
            if (apply == null)
            {
                apply = begin();
            }
            elapsed += step;
            if (duration <= 0f || elapsed >= duration - 1e-5f)
            {
                Finish();
                return;
            }
            apply(Evaluate(ease, elapsed / duration));
            if (onUpdate != null)
            {
                onUpdate();
            }
        }

        private void Finish()
        {
            if (apply == null)
            {
                apply = begin();
            }
            apply(1f);
            killed = true;
            TweenManager.Remove(this);
            if (onUpdate != null)
            {
                onUpdate();
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }

        private static float Evaluate(Ease ease, float t)
        {
            const float back = 1.70158f;
            switch (ease)
            {
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.InOutSine: return (float)(1 - Math.Cos(t * Math.PI)) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.InOutExpo:
                    if (t <= 0f || t >= 1f)
                    {
                        return t;
                    }
                    return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
                case Ease.OutBack: return 1f + (t - 1f) * (t - 1f) * ((back + 1f) * (t - 1f) + back);
                default: return t;
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(object target, float duration, Func<Action<float>> begin) : base(target, duration, begin)
        {
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }
    }

    public static class DOTween
    {
        public static int Kill(object target, bool complete = false)
        {
            return TweenManager.ForTarget(target, t => t.Kill(complete));
        }
    }

    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            tweens.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            tweens.Remove(tween);
        }

        internal static void Tick(float deltaTime)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.killed)
                {
                    continue;
                }
                if (tween.TargetDestroyed())
                {
                    tween.killed = true;
                    tweens.Remove(tween);
                    continue;
                }
                if (!tween.paused)
                {
                    tween.Advance(deltaTime);
                }
            }
        }

        internal static void Clear()
        {
            foreach (Tween tween in tweens)
            {
                tween.killed = true;
            }
            tweens.Clear();
        }

        internal static int ForTarget(object target, Action<Tween> action)
        {
            int count = 0;
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.killed && ReferenceEquals(tween.target, target))
                {
                    action(tween);
                    count++;
                }
            }
            return count;
        }
    }

    // The DO... shortcuts. The target of each tween is the object the shortcut is called on.
    public static class ShortcutExtensions
    {
        private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        private static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        private static Color WithAlpha(Color c, float a)
        {
            return new Color(c.r, c.g, c.b, a);
        }

        private static Tweener To(object target, float duration, Func<Action<float>> begin)
        {
            return new Tweener(target, duration, begin);
        }

        // Position

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            // snapping is ignored by this and the other move shortcuts here, whereas DOTween
            // rounds the tweened values to whole numbers when it is true.
            return To(target, duration, () =>
            {
                Vector3 from = target.position;
                return t => target.position = Lerp(from, endValue, t);
            });
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return To(target, duration, () =>
            {
                float from = target.position.x;
                return t =>
                {
                    Vector3 p = target.position;
                    target.position = new Vector3(Lerp(from, endValue, t), p.y, p.z);
                };
            });
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return To(target, duration, () =>
            {
                float from = target.position.y;
                return t =>
                {
                    Vector3 p = target.position;
                    target.position = new Vector3(p.x, Lerp(from, endValue, t), p.z);
                };
            });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return To(target, duration, () =>
            {
                Vector3 from = target.localPosition;
                return t => target.localPosition = Lerp(from, endValue, t);
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return To(target, duration, () =>
            {
                float from = target.localPosition.y;
                return t =>
                {
                    Vector3 p = target.localPosition;
                    target.localPosition = new Vector3(p.x, Lerp(from, endValue, t), p.z);
                };
            });
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return To(target, duration, () =>
            {
                float from = target.anchoredPosition.x;
                return t =>
                {
                    Vector2 p = target.anchoredPosition;
                    target.anchoredPosition = new Vector2(Lerp(from, endValue, t), p.y);
                };
            });
        }

        // Shake: a decaying wobble around the start position that ends back on it.
        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            // randomness and fadeOut are ignored: instead of DOTween's random shake directions,
            // the camera traces a fixed figure-eight whose size falls linearly from strength to
            // zero; e.g. strength 3 at t = 0.5 gives an offset of at most 1.5 on each axis.
            return Shake(target, target.transform, duration, strength, vibrato);
        }

        private static Tweener Shake(object target, Transform transform, float duration, float strength, int vibrato)
        {
            return To(target, duration, () =>
            {
                Vector3 from = transform.position;
                return t =>
                {
                    float amount = t >= 1f ? 0f : strength * (1f - t);
                    double angle = t * Math.Max(1, vibrato) * 2 * Math.PI;
                    transform.position = new Vector3(from.x + amount * (float)Math.Sin(angle), from.y + amount * (float)Math.Sin(2 * angle), from.z);
                };
            });
        }

        // Scale

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return t => target.localScale = Lerp(from, endValue, t);
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Punch: one swell by the punch vector that returns to the start scale.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return To(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return t =>
                {
                    // vibrato and elasticity are ignored: the scale swells once along a half sine
                    // and comes back, peaking at from + punch at t = 0.5, unlike DOTween's
                    // repeated elastic oscillation.
                    float k = t >= 1f ? 0f : (float)Math.Sin(t * Math.PI);
                    target.localScale = new Vector3(from.x + punch.x * k, from.y + punch.y * k, from.z + punch.z * k);
                };
            });
        }

        // Fades and fills

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return To(target, duration, () =>
            {
                float from = target.color.a;
                return t => target.color = WithAlpha(target.color, Lerp(from, endValue, t));
            });
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return To(target, duration, () =>
            {
                float from = target.color.a;
                return t => target.color = WithAlpha(target.color, Lerp(from, endValue, t));
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return To(target, duration, () =>
            {
                float from = target.alpha;
                return t => target.alpha = Lerp(from, endValue, t);
            });
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return To(target, duration, () =>
            {
                float from = target.fillAmount;
                return t => target.fillAmount = Lerp(from, endValue, t);
            });
        }

        // Text: the end text is written over the start text from the left, one character at a time.
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            string end = endValue ?? string.Empty;
            return To(target, duration, () =>
            {
                string from = target.text ?? string.Empty;
                return t =>
                {
                    // richTextEnabled, scrambleMode and scrambleChars are ignored, so no scramble
                    // characters appear and rich text tags can be cut mid-tag; e.g. end "HELLO" at
                    // t = 0.4 shows the two characters "HE", followed by the start text from index
                    // 2.
                    int shown = t >= 1f ? end.Length : (int)(end.Length * t);
                    string rest = t < 1f && shown < from.Length ? from.Substring(shown) : string.Empty;
                    target.text = end.Substring(0, shown) + rest;
                };
            });
        }

        // Control by target

        public static int DOKill(this UnityEngine.Object target, bool complete = false)
        {
            return TweenManager.ForTarget(target, t => t.Kill(complete));
        }

        public static int DOPause(this UnityEngine.Object target)
        {
            return TweenManager.ForTarget(target, t => t.paused = true);
        }

        public static int DOPlay(this UnityEngine.Object target)
        {
            return TweenManager.ForTarget(target, t => t.paused = false);
        }
    }
}
