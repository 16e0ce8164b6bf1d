using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    /// <summary>
    /// 영웅의 옵션변경을 제공하는 Entity 팝업에 대한 Controller 입니다.
    /// </summary>
    public class OpChangePopupController : PopupController
    {
        private OpChangePopupView opChangePopupView;

        /// <summary>
        /// 이 Entity Controller 를 초기화합니다.
        /// </summary>
        public override void Init(EntityMetaData metadata)
        {
            base.Init(metadata);

            opChangePopupView = view as OpChangePopupView;

            if (opChangePopupView != null)
            {
                // The icon sprite name is built from the price type. For example, price_type
                // "gold" gives "pop_icon_gold".
                if(metadata["price_type"] != null) opChangePopupView.SetSprite("pop_icon_" + metadata["price_type"]);
                // The unboxing cast needs a boxed float. An int or double stored under price_value
                // throws here.
                if(metadata["price_value"] != null) opChangePopupView.SetPrice((float)metadata["price_value"]);
                // Any value that is not a List<string> reaches SetSkill as null.
                if(metadata["option"] != null) opChangePopupView.SetSkill(metadata["option"] as List<string>);
            }
        }

        //##########################//
        //##### GameObject 관리 #####//
        //#########################//

        /// <summary>
        /// 이 Entity Controller 를 파괴합니다.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
