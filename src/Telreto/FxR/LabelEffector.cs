/*
 * Draws a thin sprite line over or under an NGUI label for the strike and underline effects, and
 * shows nothing for MARQUEE. Awake starts a coroutine that builds the line one frame later, then
 * subscribes to the label's text changes so the line's width follows the text. EnableEffect may be
 * called before the sprite exists; the flag is then stored and applied once the sprite is created.
 */
using Telreto.FxR;
using System.Collections;
using UnityEngine;

namespace Telreto.FxR {
    /// <summary>
    /// NGUI 라벨 이펙트 클래스
    /// </summary>
    public class LabelEffector : MonoBehaviour {
        /// <summary>
        /// 이펙트 종류
        /// </summary>
        public enum Effect {
            UNDERLINE, STRIKE, MARQUEE
        }

        /// <summary>
        /// Transparent black means that no colour was chosen, so an effectColor set to exactly this
        /// value also falls back to the label colour.
        /// </summary>
        private static Color DefaultColor = new Color(0f, 0f, 0f, 0f);

        private string effector_name = "Effector";
        private string whitepot = "white_pot";

        /// <summary>
        /// 색상
        /// </summary>
        [SerializeField]
        private Color effectColor = DefaultColor;
        /// <summary>
        /// 타겟 라벨
        /// </summary>
        [SerializeField]
        private UILabel2 targetLabel;

        /// <summary>
        /// 아틀라스
        /// </summary>
        [SerializeField]
        private UIAtlas atlas;

        /// <summary>
        /// effector를 품을 부모 오브젝트, null이면 이 오브젝트의 부모 오브젝트
        /// </summary>
        [SerializeField]
        private GameObject effectContainer;

        /// <summary>
        /// 이펙트 스프라이트
        /// </summary>
        private UISprite effector;

        /// <summary>
        /// 메서드 호출 타이밍 이슈로 인해, 초기화 충족 전에 외부에서 접근하는 것에 대한 예외 처리
        /// </summary>
        private bool saveEnable;

        [SerializeField]
        private Effect Selected;
        public void Awake() {
            Effector();

            if (targetLabel != null) {
                targetLabel.textChanged += (prev, text) => {
                    ChangeLength(text);
                };
            }
        }

		/// <summary>
		/// Before the sprite exists the flag is only stored, and since it starts false the line
		/// stays hidden until EnableEffect(true) is called.
		/// </summary>
		public void EnableEffect(bool enable) {
			if (effector != null) {
				effector.gameObject.SetActive(enable);
            } else {
                saveEnable = enable;
            }
	    }
	
		public void Effector() {
			StartCoroutine(MakeEffect());
	    }
	
		private IEnumerator MakeEffect() {
			// Yielding a plain value waits one frame before the sprite is built, so any
			// EnableEffect call made in that frame only sets saveEnable.
			yield return 1f;
	
			switch (Selected) {
			    case Effect.STRIKE:
				case Effect.UNDERLINE:
					// When no container is assigned, the sprite is added to this object's parent.
					effectContainer = (effectContainer == null) ? transform.parent.gameObject : effectContainer;

					effector = NGUITools.AddSprite(effectContainer, atlas, whitepot);
					effector.gameObject.name = effector_name;

					// The width is the label's x scale times its relative text width, the height
					// is fixed at 2, and z is kept as it is.
					effector.transform.localScale = new Vector3(targetLabel.transform.localScale.x * targetLabel.relativeSize.x, 2, effector.transform.localScale.z);
					effector.color = (effectColor == DefaultColor) ? targetLabel.color : effectColor;
                    effector.gameObject.SetActive(saveEnable);
					break;
				case Effect.MARQUEE:
					break;
			}
	
			switch (Selected) {
				case Effect.STRIKE:
					Striking();
					break;
				case Effect.UNDERLINE:
					Underlining();
					break;
			}
	    }

        private void ChangeLength(string text) {
            if (effector != null && targetLabel != null) {
                effector.transform.localScale = new Vector3(targetLabel.transform.localScale.x * targetLabel.relativeSize.x, 2, effector.transform.localScale.z);
            }
        }

		private void Striking() {
			effector.transform.localPosition = targetLabel.transform.localPosition;
			effector.pivot = targetLabel.pivot;
	    }

		private void Underlining() {
			// The underline sits half the label's y scale below the label's position and uses the
			// same pivot as the label.
			effector.transform.localPosition = new Vector3(targetLabel.transform.localPosition.x, 
				                                             targetLabel.transform.localPosition.y - targetLabel.transform.localScale.y / 2f, 
				                                             targetLabel.transform.localPosition.z);

			effector.pivot = targetLabel.pivot;
	    }

        public void OnDestroy() {
            if (targetLabel != null) {
                // Assigning null removes every textChanged handler on the label, not only the one
                // added in Awake.
                targetLabel.textChanged = null;
            }
        }
     }
}
