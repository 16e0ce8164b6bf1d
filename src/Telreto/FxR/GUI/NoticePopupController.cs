using UnityEngine;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
	/// <summary>
	/// Entity 팝업에 대한 Controller 입니다.
	/// </summary>
	public class NoticePopupController : ControllerBase
	{
		private NoticePopupView noticePopupView;

		void Start ()
		{
		}

		/// <summary>
		/// 이 Entity Controller 를 초기화합니다.
		/// </summary>
		public override void Init (EntityMetaData metaData)
		{
			base.Init (metaData);

			// The view is null if the attached view is not a NoticePopupView.
			noticePopupView = view as NoticePopupView;
		}

		public virtual void OnCancelPressed ()
		{
			GUIController.Instance.CloseEntityPopupExceptTooltip ();
		}
	}
}
