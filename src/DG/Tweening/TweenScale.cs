/*
 * Snaps the object's local scale to From on start, then tweens it to To with DOTween, applying the
 * inspector's delay, loop mode and ease; equal From and To build no tween.
 */
using UnityEngine;
using DG.Tweening;

namespace DG.Tweening { 
    public class TweenScale : MonoBehaviour {

        public PlayStyle playStyle ;
        public Vector3 From = Vector3.one;
        public Vector3 To = Vector3.one;
        public float Duration;
        public float StartDelay;
        public Ease AnimationCurve = Ease.Linear;

    // Use this for initialization
    void Start ()
        {
            if (From != To) {
                transform.localScale = From;

                var tweener = transform.DOScale(To, Duration);

            // A negative StartDelay is skipped, which leaves the tween's default delay.
            if (StartDelay>=0) tweener.SetDelay(StartDelay);

            // Restart, Yoyo and Incremental repeat forever (-1); any other play style leaves the
            // tween playing once.
            if (playStyle == PlayStyle.Restart)
            {
                tweener.SetLoops(-1, LoopType.Restart);
            }
            else
            {
                if (playStyle == PlayStyle.Yoyo)
                {
                    tweener.SetLoops(-1, LoopType.Yoyo);
                }
                else
                {

                    if (playStyle == PlayStyle.Incremental)
                    {
                        tweener.SetLoops(-1, LoopType.Incremental);
                    }
                }
            }
            tweener.SetEase(AnimationCurve);

        }
    }

    }
}
