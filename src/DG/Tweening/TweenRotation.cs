/*
 * Rotates the object in one of two modes. With looping set, it spins by To every frame. Otherwise
 * Start tweens its Euler angles from From to To, using DOTween's delay, loop and ease settings.
 */
using UnityEngine;
using DG.Tweening;

namespace DG.Tweening { 
    public class TweenRotation : MonoBehaviour {
        public bool    looping ;
        public PlayStyle playStyle ;
        /// <summary>
        /// From and To both default to (1,1,1), so the tween is skipped until one of them is
        /// changed.
        /// </summary>
        public Vector3 From = Vector3.one ;
        public Vector3 To = Vector3.one ;
        public float Duration;
        public float StartDelay;
	 public Ease AnimationCurve = Ease.Linear; 

    // Use this for initialization
    void Start ()
        { if(!looping )
            {
        if (From != To) {

                transform.eulerAngles = From;

                var tweener =  transform.DORotate(To,Duration); 

            if (StartDelay>=0) tweener.SetDelay(StartDelay);

            if (playStyle == PlayStyle.Restart)
            {
                tweener.SetLoops(-1, LoopType.Restart);
            }
            else  if (playStyle == PlayStyle.Yoyo)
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


        // Update is called once per frame
        void Update () {

            if (looping)
            {
                // To is used as degrees per frame here, so the spin speed follows the frame rate.
                transform.Rotate(To);
            }
        }


    }
}
