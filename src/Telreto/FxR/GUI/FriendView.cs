/*
 * Sets the captions of the friend screen's three tabs from TextManager during Init. tapLabelList
 * must hold at least three labels, in the order my friends, recommended, invite.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class FriendView : ViewBase
    {
        [SerializeField]
        List<UILabel2>   tapLabelList;

        // -- Methods -----------------------------------

        public FriendView()
        {
        }

        public override void Init()
        {
            base.Init();

            tapLabelList[0].text = TextManager.Instance["Friend.FriendMy"];
            tapLabelList[1].text = TextManager.Instance["Friend.FriendRecommend"];
            tapLabelList[2].text = TextManager.Instance["Friend.FriendInvite"];
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
