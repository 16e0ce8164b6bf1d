/*
 * Base for GUI controllers: Init binds and initialises the ViewBase on the same GameObject, and
 * helpers query or exit the tutorial through TutorialManager.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class ControllerBase : MonoBehaviour
	{
		[SerializeField] protected ViewBase view;

		protected virtual void OnDestroy()
		{
			isDestroyed = true;
		}
		
		public virtual void Init(EntityMetaData metaData)
		{
			// This replaces any serialized view reference with the component found on this
			// GameObject.
			view = GetComponent<ViewBase>();
			if(view != null)
			{
				view.Init();
			}
		}
		
		protected void TutorialBlock(GameObject sender)
		{
			TutorialManager.Instance.ExitTutorial(sender);
		}

		protected bool TutorialEnable(bool additionalCondition)
		{
			if(TutorialManager.Instance != null)
			{
				return TutorialManager.Instance.Phase != TutorialManager.TutorialPhase.NOTUTORIAL && additionalCondition;
			}
			return false;
		}
		
		protected bool isDestroyed = false;

		public virtual void PrepareToDestory() {}
	}
}
