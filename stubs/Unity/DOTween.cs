// Stand-in for DOTween (DG.Tweening): each DO... call makes a tween that, once its duration has passed in the
// frame loop, sets its end value (relative with SetRelative; punch, shake and jump end where they began) and runs
// its OnComplete. No in-between values, no easing: SetEase and SetId are recorded only.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InExpo, OutExpo, InOutExpo, InBack, OutBack, InOutBack, InElastic, OutElastic, InOutElastic }

    public enum ShakeRandomnessMode { Full, Harmonic }

    public class Tween
    {
        internal UnityEngine.Object target;
        internal float duration;
        internal float elapsed;
        internal bool relative;
        internal object id;
        internal Ease ease;
        internal Action<bool> finish;
        internal TweenCallback onComplete;
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        internal static Tweener Add(UnityEngine.Object target, float duration, Action<bool> finish)
        {
            var t = new Tweener { target = target, duration = duration, finish = finish };
            lock (tweens) tweens.Add(t);
            return t;
        }

        /// <summary>
        /// Only tweens whose SetId value equals the argument are removed; DOTween.Kill also matches
        /// a tween's target, so Kill(someTransform) removes nothing here unless that transform was
        /// also set as an id.
        /// </summary>
        public static int Kill(object id)
        {
            lock (tweens) return tweens.RemoveAll(t => Equals(t.id, id));
        }

        public static bool IsTweening(object targetOrId)
        {
            lock (tweens) return tweens.Any(t => ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId));
        }

        internal static void KillAll()
        {
            lock (tweens) tweens.Clear();
        }

        internal static void Update(float deltaTime)
        {
            List<Tween> due;
            lock (tweens)
            {
                tweens.RemoveAll(t => t.target == null);
                foreach (var t in tweens) t.elapsed += deltaTime;
                due = tweens.Where(t => t.elapsed >= t.duration).ToList();
                tweens.RemoveAll(due.Contains);
            }
            foreach (var t in due)
            {
                Engine.Guard(() => t.finish(t.relative));
                if (t.onComplete != null) Engine.Guard(() => t.onComplete());
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween { t.relative = isRelative; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        private static Tweener Vector(UnityEngine.Object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            // The start value is read when the tween is made, here and in Back, Fade and
            // DOAnchorPosY, whereas DOTween reads it when the tween starts on its first update, so
            // a relative tween adds to the value as it was at the call.
            var start = get();
            return DOTween.Add(target, duration, relative => set(relative ? start + end : end));
        }

        private static Tweener Back(UnityEngine.Object target, float duration, Func<Vector3> get, Action<Vector3> set)
        {
            var start = get();
            return DOTween.Add(target, duration, _ => set(start));
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration) => t.DOScale(Vector3.one * endValue, duration);
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) => Vector(t, duration, () => t.localScale, v => t.localScale = v, endValue);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) => Vector(t, duration, () => t.localPosition, v => t.localPosition = v, endValue);
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration) => Vector(t, duration, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue);
        public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) => Back(t, duration, () => t.localEulerAngles, v => t.localEulerAngles = v);
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) => Back(t, duration, () => t.localScale, v => t.localScale = v);

        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true, ShakeRandomnessMode randomnessMode = ShakeRandomnessMode.Full) =>
            Back(t, duration, () => t.localPosition, v => t.localPosition = v);

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration) =>
            Vector(t, duration, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue);

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration)
        {
            float start = t.anchoredPosition.y;
            return DOTween.Add(t, duration, relative => t.anchoredPosition = new Vector2(t.anchoredPosition.x, relative ? start + endValue : endValue));
        }

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration) =>
            Vector(t, duration, () => t.sizeDelta, v => t.sizeDelta = v, endValue);

        public static Tweener DOJumpAnchorPos(this RectTransform t, Vector2 endValue, float jumpPower, int numJumps, float duration) =>
            Back(t, duration, () => t.anchoredPosition, v => t.anchoredPosition = v);

        private static Tweener Fade(UnityEngine.Object target, float duration, Func<float> get, Action<float> set, float end)
        {
            float start = get();
            return DOTween.Add(target, duration, relative => set(relative ? start + end : end));
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            Fade(g, duration, () => g.color.a, a => g.color = new Color(g.color.r, g.color.g, g.color.b, a), endValue);

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) =>
            Fade(g, duration, () => g.alpha, a => g.alpha = a, endValue);
    }
}
