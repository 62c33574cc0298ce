using UnityEngine;
using DG.Tweening;

namespace DG.Tweening { 
    /// <summary>
    /// Snaps to From, then moves towards To, in world space for 3D objects and as anchored position
    /// for UI.
    /// </summary>
    public class TweenPosition : MonoBehaviour {

        public PlayStyle playStyle ;
        public Vector3 From = Vector3.zero;
        public Vector3 To = Vector3.zero;
        public float Duration;
        public float StartDelay;
        public Ease AnimationCurve = Ease.Linear;

    // Use this for initialization
    void Start ()
        {
            if (From != To) {
                // From is applied in the space the tween goes to To in: world position for 3D
                // objects, anchored position for UI.
                Tweener tweener;
            if (transform.GetComponent<RectTransform>() == null)
            {
                transform.position = From;
                tweener = transform.DOMove(To, Duration);
            }
            else
            {
                // DOAnchorPos takes only x and y, so From.z and To.z are dropped for UI objects.
                transform.GetComponent<RectTransform>().anchoredPosition = From;
                tweener = transform.GetComponent<RectTransform>().DOAnchorPos(To, Duration);
            }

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
}
