/*
 * Tweens the color of the object's material or UI graphic toward To when the component starts,
 * using DOTween. Objects without a RectTransform get their Renderer's material tweened. UI objects
 * use the first of Text, Image or RawImage that is found, in that order. The single tweener then
 * gets the delay, loop mode and ease from the inspector fields, and no tween is built when From
 * equals To.
 */
using UnityEngine;
using DG.Tweening;

namespace DG.Tweening
{ 
    public class TweenColor : MonoBehaviour {

        public PlayStyle playStyle ;
        public Color From;
        public Color To;
        public float Duration;
        public float StartDelay;
        public Ease AnimationCurve = Ease.Linear;

    // Use this for initialization
    void Start ()
        {
            // From only decides whether a tween is built; the tween starts from the current color,
            // not from From.
            if (From != To) {
                print("4444");
                Tweener tweener = null;
            if (transform.GetComponent<RectTransform>() == null)
            {
                var mat = transform.GetComponent<Renderer>().material;
                if (mat != null)
                {
                    tweener = mat.DOColor(To, Duration);
                }
            }
            else
            {
                if (transform.GetComponent<UnityEngine.UI.Text>() != null)
                {
                    tweener = transform.GetComponent<UnityEngine.UI.Text>().DOColor(To, Duration);
                }
                else if (transform.GetComponent<UnityEngine.UI.Image>() != null)
                {
                    tweener = transform.GetComponent<UnityEngine.UI.Image>().DOColor(To, Duration);
                }
                else if (transform.GetComponent<UnityEngine.UI.RawImage>() != null)
                {
                    tweener = transform.GetComponent<UnityEngine.UI.RawImage>().DOColor(To, Duration);
                }
            }

            // Stays null when a UI object has none of the three graphics, so no tween settings are
            // applied.
            if (tweener != null)
            {
                if (StartDelay>=0) tweener.SetDelay(StartDelay);

                if (playStyle == PlayStyle.Restart)
                {
                    tweener.SetLoops(-1, LoopType.Restart);
                }
                else if (playStyle == PlayStyle.Yoyo)
                {
                    tweener.SetLoops(-1, LoopType.Yoyo);
                }
                else if (playStyle == PlayStyle.Incremental)
                {
                    tweener.SetLoops(-1, LoopType.Incremental);
                }

                tweener.SetEase(AnimationCurve);
            }
        }
    }
}
}
