/*
 * Logs a guest in on a fresh launch, then calls ApiManager.CallApi directly and checks both
 * callbacks and their effects on the response cache and the model stores. LoggedInAsGuest gives
 * each test a launch that the test disposes itself. SaleOf builds the sale request, and
 * InCachedInventory reads the cached weapon list that the tests compare before and after a call. A
 * sale's answer is checked with no frame run, while the nickname change needs frames before its
 * answer arrives.
 */
using System.Collections;
using System.Linq;
using Telreto.FxR;
using Telreto.FxR.Api;
using Xunit;

namespace Tests
{
    /// <summary>ApiManager.CallApi as the game calls it, answered offline, or by the server stand-in over HTTP.</summary>
    public class ApiTests
    {
        /// <summary>
        /// Stops at the opening page of a first run. The caller's using block disposes the launch,
        /// which quits the game and fails the test if the game logged any error.
        /// </summary>
        static Launch LoggedInAsGuest()
        {
            var launch = new Launch();
            launch.WaitForPage("Page/Login/LoginPanel");
            launch.Host.Press("LoginPanel/GuestButton");
            Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Opening/OpeningPanel", 300), launch.Host.Show());
            return launch;
        }

        static Hashtable SaleOf(int weaponKey)
        {
            // Ruby sends the balance the game holds before the sale, next to the item's key as
            // ItemIdx.
            return new Hashtable { { "UID", ModelManager.Instance.UserDataStorage.UID }, { "Type", 1 }, { "ItemIdx", weaponKey }, { "Ruby", OfflineManager.Instance.Ruby } };
        }

        static bool InCachedInventory(string key)
        {
            // Keys are compared as text, so an entry whose key is stored as a number matches the
            // same as one stored as a string.
            return ((ArrayList)ApiManager.Instance.Cache["WeaponInventory"]).Cast<Hashtable>().Any(e => e["Key"].ToString() == key);
        }

        [Fact]
        public void AnOfflineItemSaleTakesTheItemOutOfTheCachedInventoryAndPaysItsPrice()
        {
            using (LoggedInAsGuest())
            {
                Assert.True(InCachedInventory("4"));
                Assert.NotNull(ModelManager.Instance.InventoryStorage.GetWeaponByKey(4));
                Hashtable answer = null;

                ApiManager.Instance.CallApi("ReqItemSellProcessor", SaleOf(4), r => answer = r, (code, message, param) => Assert.Fail(message));

                // No frame runs between the call and this check, so the answer must already have
                // reached the callback inside CallApi.
                Assert.Equal(220, System.Convert.ToInt32(answer["Ruby"]));
                Assert.False(InCachedInventory("4"));
                Assert.Null(ModelManager.Instance.InventoryStorage.GetWeaponByKey(4));
            }
        }

        [Fact]
        public void ANonZeroShSuccessReachesOnFailedWithItsCode()
        {
            using (LoggedInAsGuest())
            {
                int failedWith = 0;
                bool answered = false;

                ApiManager.Instance.CallApi("ReqItemSellProcessor", SaleOf(999), r => answered = true, (code, message, param) => failedWith = code);

                // Weapon 999 is not in the inventory, so the sale fails with INVALID_VALUE, the
                // success callback never runs and weapon 4 stays cached.
                Assert.Equal(ApiManager.INVALID_VALUE, failedWith);
                Assert.False(answered);
                Assert.True(InCachedInventory("4"));
            }
        }

        [Fact]
        public void APathOnlyTheServerAnswersGoesOverHttpToTheServerStandIn()
        {
            using (var launch = LoggedInAsGuest())
            {
                Assert.StartsWith("http://127.0.0.1:", ApiManager.Instance.DefaultServerUrl);
                Hashtable answer = null;

                ApiManager.Instance.CallApi("ReqChangeNickNameProcessor", new Hashtable { { "UID", "-1" }, { "NickName", " Rabbit " } },
                    r => answer = r, (code, message, param) => Assert.Fail(message));

                // This answer comes over HTTP, so frames run until it arrives; it carries the
                // nickname without the spaces it was sent with.
                Assert.True(launch.Host.FramesUntil(() => answer != null, 300));
                Assert.Equal("Rabbit", answer["NickName"]);
            }
        }

        [Fact]
        public void AnUpdateEntryAppliedToTheCacheReachesTheInventoryStore()
        {
            using (LoggedInAsGuest())
            {
                var entry = ((ArrayList)ApiManager.Instance.Cache["WeaponInventory"]).Cast<Hashtable>().First(e => e["Key"].ToString() == "5");
                // Only the clone is changed, not the cached entry, so level 7 can reach the store
                // only through Apply.
                var value = (Hashtable)((Hashtable)entry["Value"]).Clone();
                value["Level"] = 7;

                // The update's key names the cached table and the entry's key, joined by a dot.
                ApiManager.Instance.Cache.Apply(new Hashtable(), new ArrayList { new Hashtable { { "Key", "WeaponInventory.5" }, { "Value", value } } }, null);

                Assert.Equal(7, ModelManager.Instance.InventoryStorage.GetWeaponByKey(5).Level);
            }
        }
    }
}
