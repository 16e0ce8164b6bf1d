/*
 * Base view that finds its ControllerBase and TelretoTween in Init and provides small helpers for
 * button and label display. TurnOnTargetMove attaches another transform. From then on, each
 * LateUpdate moves it by the same local offset this view moved since the previous frame, so it
 * follows the view's tween.
 */
using UnityEngine;

namespace Telreto.FxR.GUI {
    public class ViewBase : MonoBehaviour {

        [SerializeField]
        protected ControllerBase controller;

        protected bool isDestroyed = false;
        Transform targetToMove;
        bool isMovingTarget = false;
        Vector3 lastPosition;

        //Translate to tween view
        TelretoTween tweener;
        public virtual void Init()
        {
            controller = GetComponent<ControllerBase>();
            tweener = GetComponent<TelretoTween>();
        }

        protected virtual void OnDestroy() {
            isDestroyed = true;
        }
        /// <summary>
        /// Starts only if Init found a tweener and no target is attached yet. When the tween info's
        /// "isFrom" is true, the target is first shifted back by the original position minus the
        /// current one. For example, with the view at (0,0) and the original at (0,100), the target
        /// moves down by 100.
        /// </summary>
        protected void TurnOnTargetMove(Transform target) {
            if(tweener != null && !isMovingTarget ) {
                targetToMove = target;
                isMovingTarget = true;
                lastPosition = transform.localPosition;
                var tweenInfo = tweener.Info;
                if((bool)tweenInfo["isFrom"]) {
                    targetToMove.transform.localPosition -= (tweener.OriginalPosition - lastPosition);
                }
            }
        }
        
        void LateUpdate() {
            MoveTarget();
        }

        void MoveTarget() {
            if(targetToMove != null) {
                // Applies the view's movement since the last frame to the target; for example, a
                // view going from x 10 to x 14 moves the target 4 to the right.
                var dir = transform.localPosition - lastPosition;
                targetToMove.transform.localPosition += dir;
                lastPosition = transform.localPosition;
            }
        }

        public void SetButtonVisibility(Transform target, bool show) {
            if(target != null) {
                target.gameObject.SetActive(show);
            }
        }
        public void SetButtonText(Transform target, string value) {
            if(target != null) {
                var label = target.GetComponentInChildren<UILabel2>();
                if(label != null) {
                    label.text = value;
                }
            }
        }
        /// <summary>
        /// Showing sets alpha to 1 and hiding sets it to 0.
        /// </summary>
        public void SetLabelVisibility(UILabel2 target, bool show) {
            if (target != null) {
                if (show) {
                    target.alpha = 1.0f;
                } else {
                    target.alpha = 0.0f;
                }
            }
        }
        
    }
}
