/*
 * Opens the ready popup and checks its friend list. There must be one active row per NPC friend,
 * with no user id repeated. Clicking a row that isn't the selected friend must store that row's
 * user id as the selected friend.
 */
using System.Linq;
using Start;
using Telreto.FxR;
using Telreto.FxR.GUI;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ReadyPopupTests
    {
        [Fact]
        public void TheHelperListGetsARowPerFriendThroughTheLazyListAndPickingARowSelectsThatFriend()
        {
            using (var launch = new Launch())
            {
                launch.LoginAsGuest(returning: true);
                launch.OpenReadyPopup();

                var list = GameHost.Find("ReadyPopupPanel/FriendList/List").transform;
                // Only active children count, so rows that are kept but hidden don't enter the
                // count.
                var rows = list.Cast<Transform>().Where(r => r.gameObject.activeSelf).Select(r => r.GetComponent<PartyItemController>()).ToList();
                Assert.Equal(ModelManager.Instance.FriendsStorage.getNpcFriend(false).Count, rows.Count);
                Assert.Equal(rows.Count, rows.Select(r => r.FriendModel.UserId).Distinct().Count());

                // Picking a row other than the current choice makes the final check prove that the
                // click changed it.
                var picked = rows.First(r => r.FriendModel.UserId != ModelManager.Instance.SettingStorage.SelectedFriend);
                picked.gameObject.SendMessage("OnClick");
                launch.Host.Frames(30);

                Assert.Equal(picked.FriendModel.UserId, ModelManager.Instance.SettingStorage.SelectedFriend);
            }
        }
    }
}
