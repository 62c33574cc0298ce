// Stand-in for the DOTween tweening plug-in (DG.Tweening): the DO... shortcuts on Transform,
// RectTransform, Graphic and Material, and the chainable tween settings.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener Create(Object target, System.Func<Vector4> getter, System.Action<Vector4> setter, Vector4 end, float duration)
        {
            Tweener t = new Tweener(target, getter, setter, end, duration);
            TweenRunner.Add(t);
            if (t.duration <= 0) { t.started = true; t.Capture(); t.ApplyNow(); }   // zero duration: applied at once
            return t;
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Create(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Create(target, () => new Vector4(target.localPosition.x, 0, 0, 0),
                v => { Vector3 p = target.localPosition; p.x = v.x; target.localPosition = p; }, new Vector4(endValue, 0, 0, 0), duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Create(target, () => new Vector4(target.localPosition.y, 0, 0, 0),
                v => { Vector3 p = target.localPosition; p.y = v.x; target.localPosition = p; }, new Vector4(endValue, 0, 0, 0), duration);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Create(target, () => target.position, v => target.position = v, endValue, duration);
        }

        /// <summary>Euler angles, interpolated plainly from the current eulerAngles.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return Create(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return Create(target, () => target.anchoredPosition, v => target.anchoredPosition = new Vector2(v.x, v.y), endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Create(target, () => new Vector4(target.color.a, 0, 0, 0),
                v => { Color c = target.color; c.a = v.x; target.color = c; }, new Vector4(endValue, 0, 0, 0), duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Create(target, () => target.color, v => target.color = v, endValue, duration);
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return Create(target, () => target.color, v => target.color = v, endValue, duration);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        /// <summary>No effect once the tween has started.</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.started) t.delay = delay; return t; }

        /// <summary>loops -1: forever. No effect once the tween has started.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (!t.started) { t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops; t.loopType = loopType; }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        /// <summary>
        /// Here the setting is taken even after the tween has started. DOTween ignores SetAutoKill
        /// once the tween has started.
        /// </summary>
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
    }
}
