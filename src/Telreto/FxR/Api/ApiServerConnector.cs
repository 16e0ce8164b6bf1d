using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Telreto.FxR.Util;
using Telreto.HttpUtil;
using UnityEngine;

namespace Telreto.FxR.Api
{
    /// <summary>
    /// Sends the API calls of ApiManager. CallApi posts to the game server; CallApiOffline answers
    /// on the device: with OfflineManager's handlers, with the local data OfflineManager holds,
    /// with GotchaStorage's draw helpers for the gotcha paths, and, for a path only the server
    /// answers, with COUDE_NOT_CONNECT_TO_HOST. An online player's recommended players it asks
    /// the server for.
    ///
    /// Either way a non-zero "shSuccess" goes to onFailed with that code and the response.
    /// </summary>
    public class ApiServerConnector : MonoBehaviour
    {
        public delegate void OnResponse(Hashtable response);
        public delegate void OnFailed(int errorCode, string errorMessage, Hashtable param);

        private delegate Hashtable LocalHandler(Hashtable request);
        private delegate void LocalAsyncHandler(Hashtable request, HttpConnector.OnResponseHashtable responseHashtable);

        /// <summary>
        /// Paths of the login controllers, which open their loading popup after CallApi returns;
        /// they are answered on the next frame so the answer closes that popup.
        /// </summary>
        private static readonly HashSet<string> AnsweredNextFrame = new HashSet<string>
        {
            "gateway", "res_version", "load_terms", "login", "score_and_friends", "config", "join", "restore", "global_ranking",
            "ReqCheckVersionProcessor", "ReqCreateUserProcessor", "ReqLoginProcessor", "ReqUserInfoProcessor",
            "ReqUseableItemInventoryProcessor", "ReqWeaponInventoryProcessor", "ReqCharacterInventoryProcessor",
            "ReqSlotProcessor", "ReqFriendInfoProcessor",
        };

        private const string GOTCHA_TABLE_FILE = "GotchaTable.json";

        /// <summary>
        /// Seconds a gotcha table lasts before a new one is made: an hour, as the board page says.
        /// </summary>
        private const double GOTCHA_TABLE_LIFETIME = 60 * 60;

        /// <summary>
        /// Entries per board of a new gotcha table: gold holds S items, silver A, bronze B and C.
        /// Four, the platforms a board's highlight runs over (GotchaBoardController wraps it by 4).
        /// </summary>
        private const int GOTCHA_BOARD_SIZE = 4;

        private static readonly string[] GotchaGrades = { GotchaStorage.GoldKey, GotchaStorage.SilverKey, GotchaStorage.BronzeKey };
        private static readonly string[][] GotchaGradeRanks = { new[] { "S" }, new[] { "A" }, new[] { "B", "C" } };

        /// <summary>
        /// Odds in percent of the gold, silver and bronze board for each board draw.
        /// </summary>
        private static readonly Dictionary<string, int[]> GotchaBoardOdds = new Dictionary<string, int[]>
        {
            { "gotcha", new[] { 0, 20, 80 } },
            { "premium_gotcha", new[] { 5, 35, 60 } },
            { "ticket_gotcha", new[] { 5, 35, 60 } },
            { "SpecialPremium_gotcha", new[] { 30, 70, 0 } },
        };

        /// <summary>
        /// What one board draw costs: a summon stone of its kind, or a gotcha ticket.
        /// </summary>
        private static readonly Dictionary<string, string> GotchaBoardPrice = new Dictionary<string, string>
        {
            { "gotcha", "SummonStone_Ruby" },
            { "premium_gotcha", "SummonStone_Silver" },
            { "SpecialPremium_gotcha", "SummonStone_Gold" },
            { "ticket_gotcha", "GotchaTicket" },
        };

        /// <summary>
        /// Rank odds in percent of a high summon (S, A, B); a low summon takes GotchaStorage's
        /// default odds.
        /// </summary>
        private static readonly string[] HighSummonRanks = { "S", "A", "B" };
        private static readonly int[] HighSummonOdds = { 10, 30, 60 };

        /// <summary>
        /// Returned by a local handler when the device holds no answer for the request.
        /// </summary>
        private static readonly Hashtable NoLocalAnswer = new Hashtable();

        [SerializeField]
        private HttpConnector _httpConnector;

        private Dictionary<string, LocalHandler> _handlers;
        private Dictionary<string, LocalAsyncHandler> _asyncHandlers;

        /// <summary>
        /// The NPC friend entries ("FriendList" of FriendType 3) as the local data gave them.
        /// </summary>
        private ArrayList _npcFriendEntries;

        public void Initialize()
        {
            if (_httpConnector == null)
            {
                _httpConnector = GetComponent<HttpConnector>();
            }
            if (_httpConnector == null)
            {
                _httpConnector = gameObject.AddComponent<HttpConnector>();
            }

            _handlers = new Dictionary<string, LocalHandler>
            {
                // OfflineManager's handlers
                { "ReqItemSellProcessor", req => OfflineManager.Instance.ItemSell(req) },
                { "ReqItemLevelUpProcessor", req => OfflineManager.Instance.ItemTraning(req) },
                { "ReqItemChangeOptionProcessor", req => OfflineManager.Instance.ItemChangeOption(req) },
                { "ReqReinforce", req => OfflineManager.Instance.ItemReinforce(req) },
                { "ReqCompose", req => OfflineManager.Instance.ItemCompose(req) },
                { "ReqEquipProcessor", req => OfflineManager.Instance.ChangeEquipData(req) },
                { "ReqSwapSlotProcessor", req => OfflineManager.Instance.ChangeSlotData((byte)Convert.ToInt32(req["SlotNum"])) },
                { "ReqProductPurchaseForUseableItemProcessor", req => OfflineManager.Instance.TryBuyItem(req) },
                { "ReqProductPurchaseForUpgradeItemProcessor", req => OfflineManager.Instance.TryUpgradeItem(req) },
                { "ReqStartRaceProcessor", StartRace },
                { "ReqEndRaceProcessor", EndRace },
                { "ReqProductListProcessor", req => OfflineManager.Instance.GetProductList(req) },
                { "ReqBuySummonStone", req => OfflineManager.Instance.BuySummonStone(req) },
                { "ReqSaleBuyCrystal", req => OfflineManager.Instance.SaleBuyCrystal(req) },
                { "ReqSaleBuyRuby", req => OfflineManager.Instance.SaleBuyRuby(req) },
                { "ReqGetQuestRewardPrecessor", req => OfflineManager.Instance.GetQuestReward(req) },
                { "ReqGetQuestRefreshPrecessor", req => OfflineManager.Instance.GetQuestRefreshData(req) },
                { "ReqAchievementInstantlyCompletePrecessor", req => OfflineManager.Instance.AchievementInstantlyComplete(req) },
                { "ReqPostTakeProcessorOffline", req => OfflineManager.Instance.GetMessageReward(req) },
                { "ReqPostTakeAllProcessorOffline", req => OfflineManager.Instance.GetMessageAllReward(req) },
                { "ReqAllActor", req => OfflineManager.Instance.MakeAllCharacterData() },
                { "ReqAllWeapon", req => OfflineManager.Instance.MakeAllWeaponData() },

                // The local data
                { "ReqSlotProcessor", LocalSlot },
                { "ReqWeaponInventoryProcessor", req => OfflineManager.Instance.WeaponInventory ?? NoLocalAnswer },
                { "ReqCharacterInventoryProcessor", req => OfflineManager.Instance.CharacterInventory ?? NoLocalAnswer },
                { "ReqSetRankingProcessor", LocalRanking },
                { "ReqUserInfoProcessor", LocalUserInfo },
                { "ReqUseableItemInventoryProcessor", LocalUseableItems },
                { "ReqFriendInfoProcessor", FriendInfo },
                // Quests are built by QuestStorage from the local data.
                { "ReqQuestPrecessor", req => new Hashtable { { "Type", req != null ? req["Type"] : 0 }, { "shSuccess", 0 } } },

                // Gotcha
                { "ReqLoadGotchaTableProcessor", LoadGotchaTable },
                { "ReqDrawGotchaProcessor", DrawGotcha },
                { "ReqNewDrawGotchaProcessor", NewDrawGotcha },
                { "ReqCountDrawGotchaProcessor", CountDrawGotcha },
                { "ReqDrawMileageGotchaProcessor", DrawMileageGotcha },
            };

            _asyncHandlers = new Dictionary<string, LocalAsyncHandler>
            {
                { "ReqProductPurchaseProcessor", (req, answer) => OfflineManager.Instance.GetProductPurchase(req, answer) },
                { "ReqBuyPackage", (req, answer) => OfflineManager.Instance.BuyPackage(req, answer) },
                { "ReqInitJoinRaceCoolTimeProcessor", (req, answer) => OfflineManager.Instance.InitJoinRaceCoolTimeProc(req, answer) },
                { "ReqRefreshGotchaTableProcessor", RefreshGotchaTable },
            };
        }

        /// <summary>
        /// Posts args as JSON to fullUrl and routes the decoded answer; a timeout or an HTTP error
        /// fails with COUDE_NOT_CONNECT_TO_HOST.
        /// </summary>
        public void CallApi(string fullUrl, Hashtable args, OnResponse onResponse, OnFailed onFailed, float timeoutSec)
        {
            if (_httpConnector == null)
            {
                Initialize();
            }

            _httpConnector.PostJson(fullUrl, args, timeoutSec,
                datas => Route(datas, onResponse, onFailed),
                error => Fail(onFailed, ApiManager.COUDE_NOT_CONNECT_TO_HOST, error, null));
        }

        /// <summary>
        /// Answers apiPath on the device. request may be null.
        /// </summary>
        public void CallApiOffline(string apiPath, Hashtable request, OnResponse onResponse, OnFailed onFailed)
        {
            if (_handlers == null)
            {
                Initialize();
            }

            LocalAsyncHandler asyncHandler;
            if (_asyncHandlers.TryGetValue(apiPath, out asyncHandler))
            {
                asyncHandler(request, datas => Route(datas, onResponse, onFailed));
                return;
            }

            // An online player's recommended players are the server's other players; its friends stay
            // the NPCs.
            if (apiPath == "ReqFriendInfoProcessor" && !OfflineManager.Instance.IsOfflineMode && request != null &&
                Convert.ToInt32(request["FriendType"]) == (int)FriendsStorage.FriendsType.RECOMMEND_FRIEND)
            {
                CallApi(ApiManager.Instance.DefaultServerUrl + "/" + apiPath, request, onResponse, onFailed, 30f);
                return;
            }

            LocalHandler handler;
            _handlers.TryGetValue(apiPath, out handler);

            if (AnsweredNextFrame.Contains(apiPath))
            {
                StartCoroutine(AnswerNextFrame(apiPath, handler, request, onResponse, onFailed));
            }
            else
            {
                Answer(apiPath, handler, request, onResponse, onFailed);
            }
        }

        private IEnumerator AnswerNextFrame(string apiPath, LocalHandler handler, Hashtable request, OnResponse onResponse, OnFailed onFailed)
        {
            yield return null;
            Answer(apiPath, handler, request, onResponse, onFailed);
        }

        private void Answer(string apiPath, LocalHandler handler, Hashtable request, OnResponse onResponse, OnFailed onFailed)
        {
            Hashtable response = handler != null ? handler(request) : NoLocalAnswer;
            if (response == NoLocalAnswer)
            {
                Fail(onFailed, ApiManager.COUDE_NOT_CONNECT_TO_HOST, "Could not connect to the game server for " + apiPath, null);
                return;
            }
            Route(response, onResponse, onFailed);
        }

        /// <summary>
        /// A null response fails with INVALID_VALUE; a non-zero "shSuccess" (an int, short or
        /// double) fails with its code.
        /// </summary>
        private static void Route(Hashtable response, OnResponse onResponse, OnFailed onFailed)
        {
            if (response == null)
            {
                Fail(onFailed, ApiManager.INVALID_VALUE, "No data for the request", null);
                return;
            }

            object result = response["shSuccess"];
            int code = result != null ? Convert.ToInt32(result) : ApiManager.SUCCESS;
            if (code != ApiManager.SUCCESS)
            {
                string message = response["Message"] as string;
                Fail(onFailed, code, message ?? "Request failed with code " + code, response);
                return;
            }

            if (onResponse != null)
            {
                onResponse(response);
            }
        }

        private static void Fail(OnFailed onFailed, int code, string message, Hashtable param)
        {
            if (onFailed != null)
            {
                onFailed(code, message, param);
            }
        }

        private static Hashtable Failure(int code)
        {
            return new Hashtable { { "shSuccess", code } };
        }

        #region Race

        /// <summary>
        /// The helper friend is "T" + FriendType + "_" + FriendUID, its rank that of its actor.
        /// </summary>
        private Hashtable StartRace(Hashtable request)
        {
            string userId = "T" + request["FriendType"] + "_" + request["FriendUID"];
            FriendModel friend = ModelManager.Instance.FriendsStorage[userId];
            if (friend == null || friend.Slot == null || friend.Slot.ActorModel == null)
            {
                return Failure(ApiManager.FIND_NOT_FOUND_FRIEND_DATA);
            }
            return OfflineManager.Instance.GetGameStart(userId, friend.ActorRank);
        }

        /// <summary>
        /// A request built in online mode carries ClientSaveData instead of the items used up in
        /// the race; the local data then takes none as used.
        /// </summary>
        private Hashtable EndRace(Hashtable request)
        {
            if (!request.ContainsKey("berserk") || !request.ContainsKey("revival"))
            {
                request = new Hashtable(request);
                if (!request.ContainsKey("berserk"))
                {
                    request["berserk"] = 0;
                }
                if (!request.ContainsKey("revival"))
                {
                    request["revival"] = 0;
                }
            }
            return OfflineManager.Instance.GetGameEnd(request);
        }

        #endregion

        #region Local data

        private Hashtable LocalSlot(Hashtable request)
        {
            OfflineManager offline = OfflineManager.Instance;
            if (offline.SlotData == null)
            {
                offline.SlotData = LoadLocalFile("Slot.json");
            }
            return offline.SlotData ?? NoLocalAnswer;
        }

        /// <summary>
        /// The last ranking the server gave, as GlobalRankingStorage saved it.
        /// </summary>
        private Hashtable LocalRanking(Hashtable request)
        {
            Hashtable ranking = LoadLocalFile("Rankinginfo.json");
            if (ranking == null || !ranking.ContainsKey("MyRankingList") || !ranking.ContainsKey("TotalRankingList"))
            {
                return NoLocalAnswer;
            }
            return ranking;
        }

        private Hashtable LocalUserInfo(Hashtable request)
        {
            OfflineManager offline = OfflineManager.Instance;
            return new Hashtable
            {
                { "NickName", offline.LoadNickName() },
                { "Ruby", offline.Ruby },
                { "Crystal", offline.Crystal },
                { "PresentPoint", FxRPlayerPrefs.GetInt("PresentPoint") },
                { "shSuccess", 0 },
            };
        }

        private Hashtable LocalUseableItems(Hashtable request)
        {
            OfflineManager offline = OfflineManager.Instance;
            if (offline.OfflineData == null)
            {
                return NoLocalAnswer;
            }

            Hashtable response = new Hashtable();
            UseableItemType[] items = { UseableItemType.berserk, UseableItemType.revival, UseableItemType.shield, UseableItemType.rubyplus, UseableItemType.magnet };
            foreach (UseableItemType item in items)
            {
                response[item.ToString()] = offline.GetItemCount(item.ToString());
            }
            response["shSuccess"] = 0;
            return response;
        }

        /// <summary>
        /// The friends of an offline player are the NPCs of the local data: FriendType 3 and 6
        /// list them all, 4 (recommended) the NPCs chosen for today, at most Max; nobody invites
        /// an offline player (5).
        /// </summary>
        private Hashtable FriendInfo(Hashtable request)
        {
            int friendType = request != null && request["FriendType"] != null ? Convert.ToInt32(request["FriendType"]) : (int)FriendsStorage.FriendsType.BOOKED_FRIEND_ALL;
            ArrayList entries = NpcFriendEntries();
            ArrayList list = new ArrayList();

            if (friendType == (int)FriendsStorage.FriendsType.BOOKED_FRIEND_ALL || friendType == (int)FriendsStorage.FriendsType.NPC_FRIEND)
            {
                // Without the local list an answer would empty the friends FriendsStorage holds.
                if (entries.Count == 0)
                {
                    return NoLocalAnswer;
                }
                foreach (object entry in entries)
                {
                    if (entry is Hashtable)
                    {
                        list.Add(new Hashtable(entry as Hashtable));
                    }
                }
            }
            else if (friendType == (int)FriendsStorage.FriendsType.RECOMMEND_FRIEND)
            {
                int max = request["Max"] != null ? Convert.ToInt32(request["Max"]) : 0;
                List<string> today = new List<string>();
                foreach (FriendModel friend in ModelManager.Instance.FriendsStorage.getNpcFriend(false))
                {
                    today.Add(friend.UserId);
                }
                foreach (object entry in entries)
                {
                    Hashtable friendEntry = entry as Hashtable;
                    if (friendEntry != null && (max <= 0 || list.Count < max) && today.Contains(FriendUserId(friendEntry)))
                    {
                        list.Add(new Hashtable(friendEntry));
                    }
                }
            }

            return new Hashtable
            {
                { "FriendList", list },
                // FriendsStorage unboxes it as a double, as it comes from JSON.
                { "FriendType", (double)friendType },
                { "shSuccess", 0 },
            };
        }

        /// <summary>
        /// Taken from the cache while it holds the local NPC list, kept for when it holds another.
        /// </summary>
        private ArrayList NpcFriendEntries()
        {
            var cache = ApiManager.Instance.Cache;
            if (cache.ContainsKey("FriendType") && cache["FriendType"] != null && cache["FriendList"] is ArrayList)
            {
                int cachedType = Convert.ToInt32(cache["FriendType"]);
                if (cachedType == (int)FriendsStorage.FriendsType.NPC_FRIEND || cachedType == (int)FriendsStorage.FriendsType.BOOKED_FRIEND_ALL)
                {
                    _npcFriendEntries = cache["FriendList"] as ArrayList;
                }
            }
            return _npcFriendEntries ?? new ArrayList();
        }

        private static string FriendUserId(Hashtable entry)
        {
            if (entry == null || entry["FriendType"] == null || entry["FriendUID"] == null)
            {
                return null;
            }
            return "T" + Convert.ToInt32(entry["FriendType"]) + "_" + Convert.ToInt64(entry["FriendUID"]);
        }

        /// <summary>
        /// A file OfflineManager saved, or null when it is missing or was changed outside.
        /// </summary>
        private static Hashtable LoadLocalFile(string fileName)
        {
            string json;
            if (OfflineManager.Instance.LoadOfflineData(fileName, out json) != OfflineManager.SaveResultCode.none)
            {
                return null;
            }
            return MiniJSON.jsonDecode(json) as Hashtable;
        }

        #endregion

        #region Gotcha

        /// <summary>
        /// The current table, its prices, the mileage and the seconds until the next table.
        /// </summary>
        private Hashtable LoadGotchaTable(Hashtable request)
        {
            ArrayList table = CurrentGotchaTable();
            GotchaStorage gotchaStorage = ModelManager.Instance.GotchaStorage;
            LocalDataStorage localData = ModelManager.Instance.LocalDataStorage;

            return new Hashtable
            {
                { "GotchaTable", table },
                { "GotchaTicketPrice", 1 },
                { "GotchaCrystalPrice", (int)localData.GetPruductItemPrice(LocalDataStorage.ProductTable_gold_gotcha) },
                { "GotchaRefreshPrice", gotchaStorage.GotchaRefreshPrice },
                { "GotchaMileageMax", gotchaStorage.GotchaMileageMax },
                { "GotchaMileage", gotchaStorage.GotchaMileage },
                { "GotchaLimitTime", GotchaLimitTime() },
                { "shSuccess", 0 },
            };
        }

        /// <summary>
        /// RefreshPurType 0 pays the crystal refresh price (free in the first shop tutorial
        /// step), 1 the product special_re_gotcha_cash, through the store when it is a direct
        /// payment.
        /// </summary>
        private void RefreshGotchaTable(Hashtable request, HttpConnector.OnResponseHashtable answer)
        {
            int purchaseType = request != null && request["RefreshPurType"] != null ? Convert.ToInt32(request["RefreshPurType"]) : 0;
            OfflineManager offline = OfflineManager.Instance;
            Hashtable response = new Hashtable();

            if (purchaseType == 0)
            {
                TutorialManager tutorial = TutorialManager.Instance;
                bool free = tutorial != null && tutorial.currenPhaseType == TutorialManager.PhaseType.SHOP && tutorial.currentPhase == 0;
                int price = free ? 0 : ModelManager.Instance.GotchaStorage.GotchaRefreshPrice;
                if (offline.Crystal < price)
                {
                    answer(Failure(ApiManager.NOT_ENOUGH_PAYMENT));
                    return;
                }
                response["Crystal"] = offline.Crystal - price;
                answer(RenewedGotchaTable(response));
                return;
            }

            Hashtable product = ModelManager.Instance.LocalDataStorage.GetPruductItem(LocalDataStorage.ProductTable_special_re_gotcha_cash);
            if (product == null)
            {
                answer(null);
                return;
            }
            int productPrice = (int)Convert.ToDouble(product["price"], CultureInfo.InvariantCulture);
            switch ((ProductType)Convert.ToInt32(product["price_type"]))
            {
                case ProductType.SHOP_RUBY:
                    if (offline.Ruby < productPrice)
                    {
                        answer(Failure(ApiManager.NOT_ENOUGH_PAYMENT));
                        return;
                    }
                    response["Ruby"] = offline.Ruby - productPrice;
                    break;
                case ProductType.SHOP_CRYSTAL:
                    if (offline.Crystal < productPrice)
                    {
                        answer(Failure(ApiManager.NOT_ENOUGH_PAYMENT));
                        return;
                    }
                    response["Crystal"] = offline.Crystal - productPrice;
                    break;
                case ProductType.SHOP_DICRECT_PAYMENT:
                    MarketManager.Instance.PurchaseProduct(DirectPaymentCode(product), null,
                        () => answer(RenewedGotchaTable(response)),
                        (MarketErrorCode errorCode) =>
                        {
                            // OfflineManager shows the store's failure popups.
                            offline.OnFailed(errorCode);
                            answer(Failure(ApiManager.NOT_MESSAGE));
                        },
                        product["item_name"].ToString(), product["price"].ToString());
                    return;
            }
            answer(RenewedGotchaTable(response));
        }

        private Hashtable RenewedGotchaTable(Hashtable response)
        {
            response["GotchaTable"] = NewGotchaTable();
            response["GotchaLimitTime"] = GotchaLimitTime();
            response["GotchaRefreshPrice"] = ModelManager.Instance.GotchaStorage.GotchaRefreshPrice;
            response["shSuccess"] = 0;
            return response;
        }

        /// <summary>
        /// A draw from the boards: one drawable entry, its board rolled with the odds of DrawType,
        /// becomes a new level-1 item and is no longer drawable. It costs one summon stone of its
        /// kind (a ticket for ticket_gotcha), nothing during the shop tutorial.
        /// </summary>
        private Hashtable DrawGotcha(Hashtable request)
        {
            string drawType = request["DrawType"] as string;
            string priceKey;
            int[] odds;
            if (drawType == null || !GotchaBoardPrice.TryGetValue(drawType, out priceKey) || !GotchaBoardOdds.TryGetValue(drawType, out odds))
            {
                return null;
            }

            TutorialManager tutorial = TutorialManager.Instance;
            bool free = tutorial != null && tutorial.currenPhaseType == TutorialManager.PhaseType.SHOP;
            int owned = FxRPlayerPrefs.GetInt(priceKey);
            if (!free && owned < 1)
            {
                return Failure(ApiManager.NOT_ENOUGH_PAYMENT);
            }

            ArrayList table = CurrentGotchaTable();
            Hashtable entry = PickBoardEntry(table, odds);
            if (entry == null)
            {
                table = NewGotchaTable();
                entry = PickBoardEntry(table, odds);
            }
            if (entry == null)
            {
                return null;
            }

            bool actor = Convert.ToInt32(entry["GotchaType"]) == 0;
            if (IsInventoryFull(actor, 1))
            {
                return Failure(ApiManager.INVENTORY_MAX);
            }

            Hashtable item = actor ? OfflineManager.Instance.MakeCharacter(entry["Name"].ToString(), 1) : OfflineManager.Instance.MakeWeapon(entry["Name"].ToString(), 1);
            Hashtable value = item["Value"] as Hashtable;
            // The base table's option list is copied, so a later option change does not touch it.
            ArrayList options = value["Options"] as ArrayList;
            value["Options"] = options != null ? new ArrayList(options) : new ArrayList();
            string key = item["Key"].ToString();

            entry["DrawAble"] = false;
            SaveGotchaTable(table);

            int indexOnTable = table.IndexOf(entry);
            int indexOnBoard = 0;
            for (int i = 0; i < indexOnTable; i++)
            {
                if (string.Equals((table[i] as Hashtable)["Grade"] as string, entry["Grade"] as string))
                {
                    indexOnBoard++;
                }
            }

            Hashtable response = new Hashtable
            {
                { "GotchaData", new Hashtable
                    {
                        { "GotchaType", actor ? 0 : 1 },
                        { "InventoryIdx", key.Substring(key.LastIndexOf('.') + 1) },
                        { "Grade", entry["Grade"] },
                        { "IndexOnBoard", indexOnBoard },
                        { "IndexOnTable", indexOnTable },
                        { "Name", entry["Name"] },
                        { "Rank", value["Rank"] },
                    }
                },
                { "update", new ArrayList { item } },
                { "GotchaTable", table },
                { "GotchaMileage", ModelManager.Instance.GotchaStorage.GotchaMileage + 1 },
                { "shSuccess", 0 },
            };
            if (!free)
            {
                response[priceKey] = owned - 1;
            }
            return response;
        }

        /// <summary>
        /// One summon: HighGotcha_* draws S, A or B, LowGotcha_* any rank; *_C a character, *_W a
        /// weapon. It costs a gold (high) or ruby (low) summon stone, nothing for the tutorial's.
        /// </summary>
        private Hashtable NewDrawGotcha(Hashtable request)
        {
            string drawType = request["DrawType"] as string;
            if (drawType == null)
            {
                return null;
            }
            bool high = drawType.StartsWith("High");
            bool actor = drawType.EndsWith("_C");
            string priceKey = high ? "SummonStone_Gold" : "SummonStone_Ruby";

            bool free = request["TutorialCheck"] != null && Convert.ToBoolean(request["TutorialCheck"]);
            int owned = FxRPlayerPrefs.GetInt(priceKey);
            if (!free && owned < 1)
            {
                return Failure(ApiManager.NOT_ENOUGH_PAYMENT);
            }
            if (IsInventoryFull(actor, 1))
            {
                return Failure(ApiManager.INVENTORY_MAX);
            }

            ArrayList update = new ArrayList();
            Hashtable gotchaData = DrawItem(actor, high ? GotchaStorage.RollRank(HighSummonRanks, HighSummonOdds) : null, update);
            if (gotchaData == null)
            {
                return null;
            }

            Hashtable response = new Hashtable
            {
                { "GotchaData", gotchaData },
                { "update", update },
                { "GotchaMileage", ModelManager.Instance.GotchaStorage.GotchaMileage + 1 },
                { "shSuccess", 0 },
            };
            if (!free)
            {
                response[priceKey] = owned - 1;
            }
            return response;
        }

        /// <summary>
        /// DrawCount summons of DrawType (as NewDrawGotcha) for Price in PriceType ("ruby" or
        /// "crystal"); free when TutorialCheck is set.
        /// </summary>
        private Hashtable CountDrawGotcha(Hashtable request)
        {
            string drawType = request["DrawType"] as string;
            if (drawType == null)
            {
                return null;
            }
            bool high = drawType.StartsWith("High");
            bool actor = drawType.EndsWith("_C");
            int drawCount = Math.Max(1, Convert.ToInt32(request["DrawCount"]));
            int price = Convert.ToInt32(request["Price"]);
            bool byRuby = string.Equals(request["PriceType"] as string, "ruby");
            bool free = request["TutorialCheck"] != null && Convert.ToBoolean(request["TutorialCheck"]);

            OfflineManager offline = OfflineManager.Instance;
            int owned = byRuby ? offline.Ruby : offline.Crystal;
            if (!free && owned < price)
            {
                return Failure(ApiManager.NOT_ENOUGH_PAYMENT);
            }
            if (IsInventoryFull(actor, drawCount))
            {
                return Failure(ApiManager.INVENTORY_MAX);
            }

            ArrayList update = new ArrayList();
            ArrayList drawnList = new ArrayList();
            ArrayList updateGotchaList = new ArrayList();
            for (int i = 0; i < drawCount; i++)
            {
                Hashtable gotchaData = DrawItem(actor, high ? GotchaStorage.RollRank(HighSummonRanks, HighSummonOdds) : null, update);
                if (gotchaData == null)
                {
                    return null;
                }
                drawnList.Add(gotchaData);
                updateGotchaList.Add(new Hashtable { { "GotchaType", gotchaData["GotchaType"] }, { "InventoryIdx", gotchaData["InventoryIdx"] } });
            }

            Hashtable response = new Hashtable
            {
                { "UpdateGotchaList", updateGotchaList },
                { "GotchaDataList", drawnList },
                { "GotchaData", drawnList[drawnList.Count - 1] },
                { "update", update },
                { "GotchaMileage", ModelManager.Instance.GotchaStorage.GotchaMileage + drawCount },
                { "shSuccess", 0 },
            };
            if (!free)
            {
                response[byRuby ? "Ruby" : "Crystal"] = owned - price;
            }
            return response;
        }

        /// <summary>
        /// A full mileage buys one S-rank character; the mileage beyond the maximum is kept.
        /// </summary>
        private Hashtable DrawMileageGotcha(Hashtable request)
        {
            GotchaStorage gotchaStorage = ModelManager.Instance.GotchaStorage;
            int mileage = gotchaStorage.GotchaMileage;
            int mileageMax = gotchaStorage.GotchaMileageMax;
            if (mileage < mileageMax)
            {
                return Failure(ApiManager.NOT_ENOUGH_PAYMENT);
            }
            if (IsInventoryFull(true, 1))
            {
                return Failure(ApiManager.INVENTORY_MAX);
            }

            ArrayList update = new ArrayList();
            Hashtable gotchaData = DrawItem(true, "S", update);
            if (gotchaData == null)
            {
                return null;
            }

            return new Hashtable
            {
                { "UpdateGotchaList", new ArrayList { new Hashtable { { "GotchaType", gotchaData["GotchaType"] }, { "InventoryIdx", gotchaData["InventoryIdx"] } } } },
                { "GotchaData", gotchaData },
                { "update", update },
                { "GotchaMileage", mileage - mileageMax },
                { "shSuccess", 0 },
            };
        }

        /// <summary>
        /// Makes a new level-1 item of rank (GotchaStorage's odds when null), adds its "update"
        /// entry and returns its GotchaData; null when the base data has no item.
        /// </summary>
        private static Hashtable DrawItem(bool actor, string rank, ArrayList update)
        {
            GotchaStorage gotchaStorage = ModelManager.Instance.GotchaStorage;
            GotchaType type = actor ? GotchaType.ACTOR : GotchaType.WEAPON;
            Hashtable drawn = gotchaStorage.DrawTargetRank(GotchaStorage.GotchaInfoType.TargetRankDrawGotcha, type, rank);
            if (drawn == null)
            {
                return null;
            }

            Hashtable info = drawn["GotchaInfo"] as Hashtable;
            string inventoryIdx = drawn["InventoryIdx"].ToString();
            update.Add(gotchaStorage.updateSet(type, int.Parse(inventoryIdx), info));
            return new Hashtable
            {
                { "GotchaType", actor ? 0 : 1 },
                { "InventoryIdx", inventoryIdx },
                { "Name", info["Name"] },
                { "Rank", info["Rank"] },
            };
        }

        private static bool IsInventoryFull(bool actor, int adding)
        {
            OfflineManager offline = OfflineManager.Instance;
            return actor
                ? offline.CharacterInventoryCount + adding > offline.CharacterInventoryMaxCount
                : offline.WeaponInventoryCount + adding > offline.WeaponInventoryMaxCount;
        }

        /// <summary>
        /// A drawable entry of the board rolled with odds (gold, silver, bronze), else of any
        /// board; null when none is left.
        /// </summary>
        private static Hashtable PickBoardEntry(ArrayList table, int[] odds)
        {
            string grade = GotchaStorage.RollRank(GotchaGrades, odds);
            List<Hashtable> ofGrade = new List<Hashtable>();
            List<Hashtable> drawable = new List<Hashtable>();
            foreach (object element in table)
            {
                Hashtable entry = element as Hashtable;
                if (entry == null || (entry["DrawAble"] != null && !Convert.ToBoolean(entry["DrawAble"])))
                {
                    continue;
                }
                drawable.Add(entry);
                if (string.Equals(entry["Grade"] as string, grade))
                {
                    ofGrade.Add(entry);
                }
            }

            List<Hashtable> candidates = ofGrade.Count > 0 ? ofGrade : drawable;
            return candidates.Count > 0 ? candidates[UnityEngine.Random.Range(0, candidates.Count)] : null;
        }

        /// <summary>
        /// The saved table while it lasts (its making time is the pref GotchaTableCreateTime),
        /// else a new one.
        /// </summary>
        private ArrayList CurrentGotchaTable()
        {
            double age = TimeUtil.UnixTimeNow() - FxRPlayerPrefs.GetDouble("GotchaTableCreateTime");
            if (age >= 0 && age < GOTCHA_TABLE_LIFETIME)
            {
                Hashtable saved = LoadLocalFile(GOTCHA_TABLE_FILE);
                ArrayList table = saved != null ? saved["GotchaTable"] as ArrayList : null;
                if (table != null && table.Count > 0)
                {
                    return table;
                }
            }
            return NewGotchaTable();
        }

        /// <summary>
        /// Fills each board with random base items of its ranks, half characters, half weapons,
        /// and saves it.
        /// </summary>
        private ArrayList NewGotchaTable()
        {
            ArrayList table = new ArrayList();
            for (int board = 0; board < GotchaGrades.Length; board++)
            {
                for (int i = 0; i < GOTCHA_BOARD_SIZE; i++)
                {
                    bool actor = UnityEngine.Random.Range(0, 2) == 0;
                    string[] ranks = GotchaGradeRanks[board];
                    string rank = ranks[UnityEngine.Random.Range(0, ranks.Length)];
                    string id = PickBaseItem(actor, rank);
                    if (id == null)
                    {
                        actor = !actor;
                        id = PickBaseItem(actor, rank);
                    }
                    if (id == null)
                    {
                        continue;
                    }
                    table.Add(new Hashtable
                    {
                        { "Grade", GotchaGrades[board] },
                        { "GotchaType", actor ? 0 : 1 },
                        { "Name", id },
                        { "Rank", rank },
                        { "DrawAble", true },
                    });
                }
            }

            SaveGotchaTable(table);
            OfflineManager.Instance.SaveGotchaTableCreateTime(TimeUtil.UnixTimeNow());
            return table;
        }

        private static void SaveGotchaTable(ArrayList table)
        {
            OfflineManager.Instance.SaveOfflieData(GOTCHA_TABLE_FILE, new Hashtable { { "GotchaTable", table } });
        }

        private static double GotchaLimitTime()
        {
            double left = FxRPlayerPrefs.GetDouble("GotchaTableCreateTime") + GOTCHA_TABLE_LIFETIME - TimeUtil.UnixTimeNow();
            return Math.Max(0d, left);
        }

        /// <summary>
        /// A random base item of the rank, leaving out those marked "ForBook":"N".
        /// </summary>
        private static string PickBaseItem(bool actor, string rank)
        {
            Hashtable items = BaseItems(actor);
            if (items == null)
            {
                return null;
            }

            List<string> ids = new List<string>();
            foreach (DictionaryEntry item in items)
            {
                Hashtable info = item.Value as Hashtable;
                if (info != null && info["Rank"] != null && info["Rank"].ToString() == rank && !string.Equals(info["ForBook"] as string, "N"))
                {
                    ids.Add(item.Key.ToString());
                }
            }
            if (ids.Count == 0)
            {
                return null;
            }
            // Sorted so a seeded Random gives the same pick.
            ids.Sort(StringComparer.Ordinal);
            return ids[UnityEngine.Random.Range(0, ids.Count)];
        }

        private static Hashtable BaseItems(bool actor)
        {
            LocalDataStorage localData = ModelManager.Instance.LocalDataStorage;
            Hashtable baseTable = actor ? localData.ActorBaseHashTable : localData.WeaponBaseHashTable;
            return baseTable != null ? baseTable[actor ? "actor" : "weapon"] as Hashtable : null;
        }

        #endregion

        private static string DirectPaymentCode(Hashtable product)
        {
            string store = ModelManager.Instance.ShopStorage.currentStoreName;
            string column = "directPayment";
            if (store == "chinamobilemm")
            {
                column = "directPaymentMobileMM";
            }
            else if (store == "chinatelecomofficial")
            {
                column = "directPaymentTelecom";
            }
            else if (store == "chinaunicomofficial")
            {
                column = "directPaymentUnicom";
            }
            return product[column] != null ? product[column].ToString() : string.Empty;
        }
    }
}
