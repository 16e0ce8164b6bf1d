using System;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
    /// <summary>
    /// 팝업에 대한 Entity의 메타데이터입니다.
    /// </summary>
    public class PopupEntityMetaData : EntityMetaData
    {
        /// <summary>
        /// Both buttons are enabled by default, so the bool getters do not unbox a missing value.
        /// </summary>
        public PopupEntityMetaData()
        {
            OkayButtonEnabled = true;
            CancelButtonEnabled = true;
        }

        /// <summary>
        /// 팝업의 제목
        /// </summary>
        public string Title
        {
            get { return this["title"] as string; }
            set { this["title"] = value; }
        }

        /// <summary>
        /// 팝업의 보상 메시지
        /// </summary>
        public string SetRewardMessage
        {
            get { return this["reward_msg"] as string; }
            set { this["reward_msg"] = value; }
        }

        /// <summary>
        /// 팝업의 메시지
        /// </summary>
        public string Message
        {
            get { return this["msg"] as string; }
            set { this["msg"] = value; }
        }

        /// <summary>
        /// 팝업의 서브 메시지
        /// </summary>
        public string SubMessage
        {
            get { return this["msg2"] as string; }
            set { this["msg2"] = value; }
        }

        /// <summary>
        /// 팝업의 확인 버튼 텍스트
        /// </summary>
        public string OkayButtonText
        {
            get { return this["okay_button_text"] as string; }
            set { this["okay_button_text"] = value; }
        }

        /// <summary>
        /// 팝업의 확인 버튼 사용 여부
        /// </summary>
        public bool OkayButtonEnabled
        {
            get { return (bool)this["okay_button_enabled"]; }
            set { this["okay_button_enabled"] = value; }
        }

        /// <summary>
        /// 팝업의 취소 버튼 텍스트
        /// </summary>
        public string CancelButtonText
        {
            get { return this["cancel_button_text"] as string; }
            set { this["cancel_button_text"] = value; }
        }

        /// <summary>
        /// 팝업의 취소 버튼 사용 여부
        /// </summary>
        public bool CancelButtonEnabled
        {
            // Like the other bool getters, this throws if the key holds no bool.
            get { return (bool)this["cancel_button_enabled"]; }
            set { this["cancel_button_enabled"] = value; }
        }

        /// <summary>
        /// 팝업의 타이틀에 사용할 아이콘의 경로. Resources 디렉토리 하부의 경로여야 한다.
        /// </summary>
        public string TitleIconPath
        {
            get { return this["title_icon_path"] as string; }
            set { this["title_icon_path"] = value; }
        }

        /// <summary>
        /// 팝업의 스타일. 다음 문자열(공백 없이) 중 하나를 입력하면 됩니다.
        /// "recieve, 1btn, single, 2btn, gotcha, time"
        /// 정의된 enum을 참조함.
        /// </summary>
        public string Style
        {
            get { return this["style"] as string; }
            set { this["style"] = value; }
        }

        /// <summary>
        /// 팝업의 config data
        /// </summary>
        public string ConfigData
        {
            get { return this["config_data"] as string; }
            set { this["config_data"] = value; }
        }

        public string ImageUrl
        {
            get { return this["image_url"] as string; }
            set { this["image_url"] = value; }
        }

        public Action OkayAction
        {
            get { return this["okay_action"] as Action; }
            set { this["okay_action"] = value; }
        }
        public Action<string> OkayActionTypeString
        {
            get { return this["okay_action_type_string"] as Action<string>; }
            set { this["okay_action_type_string"] = value; }
        }

        public Action CancelAction
        {
            get { return this["cancel_action"] as Action; }
            set { this["cancel_action"] = value; }
        }

        public string PressedPlus
        {
            get { return this["pressed_button_type"] as string; }
            set { this["pressed_button_type"] = value; }
        }

        /// <summary>
        /// 효과음의 타입. SoundType.cs 에 정의된 타입 이름과 일치해야 한다.
        /// </summary>
        public string SoundType
        {
            get { return this["sound_type"] as string; }
            set { this["sound_type"] = value; }
        }

        /// <summary>
        /// 팝업이 OverlayPanel에서 호출됬는지 확인하는데 사용한다.
        /// </summary>
        public bool isOverlayPanel
        {
            get { return this["is_overlay_panel"] as bool? ?? false; }
            set { this["is_overlay_panel"] = value; }
        }
    }
}
