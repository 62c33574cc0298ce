/// <summary>
/// 2019-09-24
/// UI动画,在UIAnimationManager的DOTween 动画基础上多加了关闭UI的弹出动效
/// </summary>
using UnityEngine;
using DG.Tweening;

namespace FenraTo.UI
{
    public class UIAnimation : MonoBehaviour
    {
        /// <summary>
        /// Holds the tween of the latest open; CloseUIAnimation plays this same tween backwards,
        /// returning the panel to the start state set in CreateOpenUIAnimation (scale zero, or 1000
        /// units off).
        /// </summary>
        private Tween tween;
        /// <summary>
        /// Each open call replaces this callback, and overloads without one set it to null, so
        /// earlier listeners receive neither OpenComplete nor CloseComplete.
        /// </summary>
        private UIAnimationChangedEvent uIAnimationChangedEvent;
        /// <summary>
        /// Overloads without a duration pass this field, which every open overwrites, so after an
        /// open with 0.5 later plain opens also use 0.5 rather than 0.2; ease behaves the same way.
        /// </summary>
        private float duration = 0.2f;//默认动效时长
        private Ease ease = Ease.Flash;//默认动效类型 Flash

        /// <summary>
        /// 打开UI方法
        /// </summary>
        public void OpenUIAnimation(PanelShouStyle style)
        {
            CreateOpenUIAnimation(style, duration, ease,null);
        }
        /// <summary>
        ///  打开UI方法(加动效时长)
        /// </summary>
        public void OpenUIAnimation(PanelShouStyle style, float _duration)
        {
            CreateOpenUIAnimation(style, _duration, ease, null);
        }
        /// <summary>
        ///  打开UI方法(加动效时长、动效类型)
        /// </summary>
        public void OpenUIAnimation(PanelShouStyle style, float _duration, Ease _ease)
        {
            CreateOpenUIAnimation(style, _duration, _ease, null);
        }
        /// <summary>
        ///  打开UI方法(加动效时长、动效类型、事件回调)
        /// </summary>
        public void OpenUIAnimation(PanelShouStyle style, float _duration, Ease _ease,UIAnimationChangedEvent _uIAnimationChangedEvent)
        {
            CreateOpenUIAnimation(style, _duration, _ease, _uIAnimationChangedEvent);
        }
        /// <summary>
        ///  打开UI方法（加事件回调）
        /// </summary>
        public void OpenUIAnimation(PanelShouStyle style, UIAnimationChangedEvent _uIAnimationChangedEvent)
        {
            CreateOpenUIAnimation(style, duration, ease, _uIAnimationChangedEvent);
        }
        /// <summary>
        /// 关闭UI方法
        /// </summary>
        public void CloseUIAnimation()
        {
            // Before any open, tween is null, so close does nothing and no CloseComplete is sent.
            if (tween != null)
            {
                tween.PlayBackwards();
                // CloseComplete comes from a timer of the stored duration, started as the
                // backwards play begins, not from the tween; Invoke follows Time.timeScale.
                Invoke("Complete", duration);
            }
        }

        private void Complete()
        {
            if (uIAnimationChangedEvent != null)
            {
                uIAnimationChangedEvent.Invoke(EnumUIAnimationType.CloseComplete);
            }
        }

        private void CreateOpenUIAnimation(PanelShouStyle style, float _duration, Ease _ease, UIAnimationChangedEvent _uIAnimationChangedEvent)
        {
            this.duration = _duration;
            this.ease = _ease;
            this.uIAnimationChangedEvent = _uIAnimationChangedEvent;
            // The kept tween of an earlier open is not auto-killed, so it is killed before a new
            // one replaces it.
            if (tween != null)
            {
                tween.Kill();
            }

            // Each style first moves the panel to its start state and then tweens it home:
            // TopToSlide starts at y -1000 and DoweTSlide at y 1000, both tweening y to 0;
            // LeftToSlide starts at x -1000 and RightToSlide at x 1000, both tweening x to 0. Z is
            // set to 0 in every slide.
            switch (style)
            {
                case PanelShouStyle.CenterScaleBigNomal:
                    // Scale starts at zero so the panel grows to full size.
                    transform.localScale = Vector3.zero;
                    ShowCenterScaleBigNomal();
                    break;
                case PanelShouStyle.TopToSlide:
                    transform.localPosition = new Vector3(transform.localPosition.x, -1000, 0);
                    ShowTopToSlide();
                    break;
                case PanelShouStyle.DoweTSlide:
                    transform.localPosition = new Vector3(transform.localPosition.x, 1000, 0);
                    ShowTopToSlide();
                    break;
                case PanelShouStyle.LeftToSlide:
                    transform.localPosition = new Vector3(-1000, transform.localPosition.y, 0);
                    ShowLeftToSlide();
                    break;
                case PanelShouStyle.RightToSlide:
                    transform.localPosition = new Vector3(1000, transform.localPosition.y, 0);
                    ShowLeftToSlide();
                    break;
            }
        }

        /// <summary>
        ///  弹出缩放回调
        /// </summary>
        private void ShowCenterScaleBigNomal()
        {
            // OnComplete fires when the forward play ends and sends OpenComplete.
            tween = transform.DOScale(Vector3.one, duration).SetEase(ease).OnComplete(() =>
            {
                if (uIAnimationChangedEvent != null)
                {
                    uIAnimationChangedEvent.Invoke(EnumUIAnimationType.OpenComplete);
                }
            });
            // Auto-kill is off so the tween still exists after it completes, when CloseUIAnimation
            // needs it.
            tween.SetAutoKill(false);
        }
        /// <summary>
        ///  左右滑动回调
        /// </summary>
        private void ShowLeftToSlide()
        {
            tween = transform.DOLocalMoveX(0, duration).SetEase(ease).OnComplete(() =>
            {
                if (uIAnimationChangedEvent != null)
                {
                    uIAnimationChangedEvent.Invoke(EnumUIAnimationType.OpenComplete);
                }
            });
            tween.SetAutoKill(false);
        }
        /// <summary>
        /// 上下滑动回调
        /// </summary>
        private void ShowTopToSlide()
        {
            tween =transform.DOLocalMoveY(0, duration).SetEase(ease).OnComplete(() =>
            {
                if (uIAnimationChangedEvent != null)
                {
                    uIAnimationChangedEvent.Invoke(EnumUIAnimationType.OpenComplete);
                }
            });
            tween.SetAutoKill(false);
        }
    }
}
