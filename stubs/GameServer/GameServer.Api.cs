// Stand-in for the game's server: the answers. Each is computed from the request and what the server keeps per
// account (UID): nickname, equipment, score, backup, posts, coupons used, friends and invitations, AP gifts and the
// login reward. Success carries "shSuccess":0, a failure the client's error code (ApiManager's constants). With a
// state file, what it keeps is read from the file when it starts and written to it when it changes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
    const int SUCCESS = 0, SYSTEM_ERROR = 1, FIND_NOT_FOUND_USER_DATA = 101, FIND_NOT_FOUND_POST = 102,
        COUPON_NOT_FOUND_COUPON_CODE = 103, WRONG_WORD_USING = 104, COUPON_ALREADY_USING_COUPON = 105,
        ALREADY_TAKE_BACKUP_DATA = 110, FIND_NOT_FOUND_FRIEND_DATA = 112, INVALID_VALUE = 218;

    // The client's RewardType and post sender types.
    const int REWARD_RUBY = 1, REWARD_AP = 2, REWARD_CRYSTAL = 3, REWARD_GOTCHA_MILEAGE = 5, REWARD_PROMOTION_COUPON = 11;
    const int SENDER_FRIEND = 0, SENDER_GAME = 1, ITEM_NONE = -1;

    // The client's FriendsStorage.FriendsType.
    const int FRIEND_IN_GAME = 2, FRIEND_RECOMMEND = 4, FRIEND_INVITED = 5, FRIEND_ALL = 6;

    const long AP_SEND_COOLTIME = 3600, POST_LIFETIME = 7 * 24 * 3600;
    const int LOGIN_REWARD_DAYS = 7, RANKING_TOP = 10, RANKING_AROUND = 2, RECOMMEND_COUNT = 10;

    sealed class Post
    {
        public long ExpireAt;
        public JsonObject Value;
    }

    sealed class Account
    {
        public long Uid;
        public string NickName = "NONE";
        public string Version = "";
        public JsonArray EquipItemInfo = new JsonArray();
        public long Score;
        public JsonArray BackUpData;
        public bool BackUpTaken;
        public SortedDictionary<long, Post> Posts = new SortedDictionary<long, Post>();
        public HashSet<string> UsedCoupons = new HashSet<string>();
        public int LoginRewardCount;
        public long LastGetTime;
        public HashSet<long> Friends = new HashSet<long>();
        public HashSet<long> InvitedBy = new HashSet<long>();
        public Dictionary<long, long> ApSentAt = new Dictionary<long, long>();
    }

    /// <summary>What a coupon code sends to the mailbox: a client RewardType and an amount.</summary>
    public sealed class Coupon
    {
        public int RewardType;
        public int Amount;
    }

    /// <summary>The coupon codes the server knows (any letter case); a test may add its own.</summary>
    public readonly Dictionary<string, Coupon> Coupons = new Dictionary<string, Coupon>(StringComparer.OrdinalIgnoreCase)
    {
        { "WELCOME", new Coupon { RewardType = REWARD_RUBY, Amount = 1000 } },
        { "CRYSTAL10", new Coupon { RewardType = REWARD_CRYSTAL, Amount = 10 } },
    };

    readonly Dictionary<long, Account> accounts = new Dictionary<long, Account>();
    readonly Dictionary<string, long> byKey = new Dictionary<string, long>();
    /// <summary>The team each account voted for: one vote per account.</summary>
    readonly Dictionary<long, string> votes = new Dictionary<long, string>();
    readonly Random random = new Random();
    long nextUid = 100001, nextPostId = 1;
    JsonArray seedPosts;

    /// <summary>The game's daily reward table (day, type, amount), copied next to the server from the game's data.</summary>
    static readonly JsonArray DailyRewards = JsonNode.Parse(File.ReadAllText(
        Path.Combine(AppContext.BaseDirectory, "Resources", "Texts", "Data", "dailyReward.json.txt")))["DailyReward"].AsArray();

    /// <summary>The account the last request named: the paths that send no UID act on it.</summary>
    Account current;

    static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

    JsonObject Answer(string path, JsonObject req)
    {
        switch (path)
        {
            case "ReqCheckVersionProcessor":
            case "ReqIsPossibleUsingCouponProcessor":
                Identify(req);
                return Ok();
            case "ReqCreateUserProcessor":
            case "ReqLoginProcessor":
                return Login(req);
            case "ReqFriendInfoProcessor": return FriendInfo(req);
            case "ReqSetRankingProcessor": return Ranking(req);
            case "ReqCouponProcessor": return UseCoupon(req);
            case "ReqChangeNickNameProcessor": return ChangeNickName(req);
            case "ReqDataBackUpProcessor": return BackUp(req);
            case "ReqGetBackUpDataProcessor": return GetBackUp(req);
            case "ReqPostListProcessor": return PostList(req);
            case "ReqPostTakeProcessor": return TakePost(req);
            case "ReqPostTakeAllProcessor": return TakeAllPosts(req);
            case "ReqSendApToFriendProcessor": return SendAp(req);
            case "ReqApSendCooltimeProcessor": return ApSendCoolTimes(Identify(req));
            case "ReqInvitFriendProcessor": return Invite(req);
            case "ReqAcceptInvitedFriendProcessor": return AcceptInvite(req);
            case "ReqRejectInvitedFriendProcessor": return RejectInvite(req);
            case "ReqDeleteFriendProcessor": return DeleteFriend(req);
            case "ReqFriendSlotInfoProcessor": return FriendSlotInfo(req);
            case "ReqCheckLoginRewardProcessor": return LoginReward(req);
            case "event/win_13_vote": return Vote(req);
            case "present_point_gotcha": return PresentPointGotcha();
            case "unregister": return Unregister();
            default: return null;
        }
    }

    #region Accounts

    /// <summary>
    /// The account of "UID"; while the client has none ("-1") the one of its device ("UserData.UserKey", which the
    /// client sends then), else the current one. "UserData" also updates the account's equipment and version.
    /// </summary>
    Account Identify(JsonObject req)
    {
        long uid = Long(req["UID"]);
        JsonObject userData = req["UserData"] as JsonObject;
        string userKey = userData != null ? Str(userData["UserKey"]) : null;

        Account account;
        if (uid > 0) account = accounts.TryGetValue(uid, out account) ? account : NewAccount(uid);
        else if (!string.IsNullOrEmpty(userKey)) account = ByKey("device:" + userKey);
        else account = current ?? NewAccount(0);

        if (userData != null)
        {
            if (userData["EquipItemInfo"] is JsonArray equip) account.EquipItemInfo = (JsonArray)equip.DeepClone();
            string version = Str(userData["ClientVersion"]);
            if (version != null) account.Version = version;
        }
        current = account;
        return account;
    }

    Account ByKey(string key)
    {
        long uid;
        Account account;
        if (byKey.TryGetValue(key, out uid) && accounts.TryGetValue(uid, out account)) return account;
        account = NewAccount(0);
        byKey[key] = account.Uid;
        return account;
    }

    /// <summary>A new account gets the seed's posts; a uid the server does not know is kept.</summary>
    Account NewAccount(long uid)
    {
        if (uid <= 0) uid = nextUid++;
        else if (uid >= nextUid) nextUid = uid + 1;
        var account = new Account { Uid = uid };
        accounts[uid] = account;
        SendSeedPosts(account);
        return account;
    }

    /// <summary>Login (and user creation) by VendorID; the client learns its UID from the answer.</summary>
    JsonObject Login(JsonObject req)
    {
        string vendorId = Str(req["VendorID"]);
        Account account = string.IsNullOrEmpty(vendorId) ? Identify(req) : ByKey("vendor:" + vendorId);
        string nickName = Str(req["NickName"]);
        if (account.NickName == "NONE" && !string.IsNullOrWhiteSpace(nickName)) account.NickName = nickName.Trim();
        string version = Str(req["ClientVersion"]);
        if (version != null) account.Version = version;
        current = account;
        return Ok(new JsonObject { ["UID"] = account.Uid, ["NickName"] = account.NickName, ["FriendCountList"] = FriendCounts(account) });
    }

    JsonObject ChangeNickName(JsonObject req)
    {
        Account me = Identify(req);
        string nickName = (Str(req["NickName"]) ?? "").Trim();
        if (nickName.Length == 0) return Failure(INVALID_VALUE);
        // A name another account holds is refused as a word that may not be used.
        if (accounts.Values.Any(a => a != me && a.NickName == nickName)) return Failure(WRONG_WORD_USING);
        me.NickName = nickName;
        return Ok(new JsonObject { ["NickName"] = nickName });
    }

    /// <summary>Keeps the uploaded backup under the account; its UID is the code that restores it.</summary>
    JsonObject BackUp(JsonObject req)
    {
        Account me = Identify(req);
        if (!(req["BackUpData"] is JsonArray data) || data.Count == 0) return Failure(INVALID_VALUE);
        me.BackUpData = (JsonArray)data.DeepClone();
        me.BackUpTaken = false;
        return Ok(new JsonObject { ["UID"] = me.Uid });
    }

    /// <summary>A backup is handed out once.</summary>
    JsonObject GetBackUp(JsonObject req)
    {
        Account account;
        if (!accounts.TryGetValue(Long(req["OldUID"]), out account) || account.BackUpData == null) return Failure(FIND_NOT_FOUND_USER_DATA);
        if (account.BackUpTaken) return Failure(ALREADY_TAKE_BACKUP_DATA);
        account.BackUpTaken = true;
        return Ok(new JsonObject { ["BackUpData"] = account.BackUpData.DeepClone() });
    }

    JsonObject Unregister()
    {
        if (current != null)
        {
            foreach (Account other in accounts.Values)
            {
                other.Friends.Remove(current.Uid);
                other.InvitedBy.Remove(current.Uid);
            }
            foreach (string key in byKey.Where(pair => pair.Value == current.Uid).Select(pair => pair.Key).ToList()) byKey.Remove(key);
            accounts.Remove(current.Uid);
            current = null;
        }
        return Ok();
    }

    #endregion

    #region Ranking and login reward

    /// <summary>
    /// Keeps the account's best score; answers the top ranks, the ranks around the player and whether it just took the
    /// top, for which it sends a promotion post to the mailbox.
    /// </summary>
    JsonObject Ranking(JsonObject req)
    {
        Account me = Identify(req);
        long othersBest = accounts.Values.Where(a => a != me).Select(a => a.Score).DefaultIfEmpty(0).Max();
        long score = Long(req["Score"]);
        bool improved = score > me.Score;
        if (improved) me.Score = score;

        List<Account> order = accounts.Values.OrderByDescending(a => a.Score).ThenBy(a => a.Uid).ToList();
        int mine = order.IndexOf(me);
        bool achieved = improved && mine == 0 && me.Score > othersBest;
        if (achieved) AddPost(me, REWARD_PROMOTION_COUPON, 0, "", SENDER_GAME, "Top of the ranking: " + me.Score);
        var top = new JsonArray();
        for (int i = 0; i < Math.Min(RANKING_TOP, order.Count); i++) top.Add(RankingEntry(order[i], i + 1, me));
        var around = new JsonArray();
        for (int i = Math.Max(0, mine - RANKING_AROUND); i <= Math.Min(order.Count - 1, mine + RANKING_AROUND); i++) around.Add(RankingEntry(order[i], i + 1, me));

        return Ok(new JsonObject
        {
            ["MyRankingList"] = around,
            ["TotalRankingList"] = top,
            ["IsAchieveScore"] = achieved,
        });
    }

    static JsonObject RankingEntry(Account account, int ranking, Account me)
    {
        JsonObject character = Equipped(account, 0);
        return new JsonObject
        {
            ["UID"] = account.Uid,
            ["NickName"] = account.NickName,
            ["Score"] = account.Score,
            ["Ranking"] = ranking,
            ["CharName"] = character != null ? Str(character["Name"]) : "",
            ["IsMine"] = account == me,
        };
    }

    /// <summary>
    /// A first login on a new day moves the count on (the day after the last one, else day 1 again) and sends that
    /// day's reward of the game's DailyReward table to the mailbox; a second one that day answers 0.
    /// </summary>
    JsonObject LoginReward(JsonObject req)
    {
        Account me = Identify(req);
        DateTime today = DateTime.Now.Date;
        DateTime last = me.LastGetTime > 0 ? DateTimeOffset.FromUnixTimeSeconds(me.LastGetTime).LocalDateTime.Date : DateTime.MinValue;
        if (last >= today) return Ok(new JsonObject { ["LoginRewardCount"] = 0, ["LastGetTime"] = me.LastGetTime });

        me.LoginRewardCount = last == today.AddDays(-1) ? me.LoginRewardCount % LOGIN_REWARD_DAYS + 1 : 1;
        me.LastGetTime = Now;
        JsonNode reward = DailyRewards.FirstOrDefault(row => Long(row["day"]) == me.LoginRewardCount);
        if (reward != null) AddPost(me, (int)Long(reward["type"]), (int)Long(reward["amount"]), "", SENDER_GAME, "Daily reward: day " + me.LoginRewardCount);
        return Ok(new JsonObject { ["LoginRewardCount"] = me.LoginRewardCount, ["LastGetTime"] = me.LastGetTime });
    }

    #endregion

    #region Mailbox

    void AddPost(Account to, int rewardType, int amount, string senderName, int senderType, string text)
    {
        to.Posts[nextPostId++] = new Post
        {
            ExpireAt = Now + POST_LIFETIME,
            Value = new JsonObject
            {
                ["ItemName"] = "",
                ["SenderName"] = senderName,
                ["SenderType"] = senderType,
                ["RewardType"] = rewardType,
                ["ItemType"] = ITEM_NONE,
                ["Amount"] = amount,
                ["Text"] = text,
            },
        };
    }

    JsonObject PostList(JsonObject req)
    {
        Account me = Identify(req);
        var list = new JsonArray();
        foreach (long id in me.Posts.Keys.ToList())
        {
            Post post = me.Posts[id];
            long left = post.ExpireAt - Now;
            if (left <= 0)
            {
                me.Posts.Remove(id);
                continue;
            }
            var value = (JsonObject)post.Value.DeepClone();
            value["ExpireTimer"] = (double)left;
            list.Add(new JsonObject { ["Key"] = id, ["Value"] = value });
        }
        return Ok(new JsonObject { ["PostList"] = list });
    }

    /// <summary>Takes the post off the server; the client grants its reward itself.</summary>
    JsonObject TakePost(JsonObject req)
    {
        Account me = Identify(req);
        return me.Posts.Remove(Long(req["PostIdx"])) ? Ok() : Failure(FIND_NOT_FOUND_POST);
    }

    JsonObject TakeAllPosts(JsonObject req)
    {
        Account me = Identify(req);
        var ids = new JsonArray();
        foreach (long id in me.Posts.Keys) ids.Add(id);
        me.Posts.Clear();
        return Ok(new JsonObject { ["PostIdxList"] = ids });
    }

    /// <summary>Codes are letters and digits; each gives its reward once per account, as a post.</summary>
    JsonObject UseCoupon(JsonObject req)
    {
        Account me = Identify(req);
        string code = (Str(req["CouponCode"]) ?? "").Trim();
        if (code.Length == 0 || !code.All(char.IsLetterOrDigit)) return Failure(WRONG_WORD_USING);
        Coupon coupon;
        if (!Coupons.TryGetValue(code, out coupon)) return Failure(COUPON_NOT_FOUND_COUPON_CODE);
        if (!me.UsedCoupons.Add(code.ToUpperInvariant())) return Failure(COUPON_ALREADY_USING_COUPON);
        AddPost(me, coupon.RewardType, coupon.Amount, "", SENDER_GAME, "Coupon " + code.ToUpperInvariant());
        return Ok();
    }

    /// <summary>A new account finds the seed's posts in its mailbox, as the operator sent them.</summary>
    void SendSeedPosts(Account to)
    {
        foreach (JsonNode seed in seedPosts)
        {
            AddPost(to, 0, 0, "", SENDER_GAME, "");
            JsonObject value = to.Posts[nextPostId - 1].Value;
            foreach (var field in (JsonObject)seed) value[field.Key] = field.Value?.DeepClone();
        }
    }

    /// <summary>
    /// The vote consumes the vote post (present_id): the client removes it from its mailbox. An account that has
    /// voted is refused.
    /// </summary>
    JsonObject Vote(JsonObject req)
    {
        string team = (Str(req["team"]) ?? "").ToUpperInvariant();
        long postId = Long(req["present_id"]);
        if (team != "A" && team != "B") return Failure(INVALID_VALUE);
        Account owner = accounts.Values.FirstOrDefault(a => a.Posts.ContainsKey(postId));
        if (owner == null) return Failure(FIND_NOT_FOUND_POST);
        if (votes.ContainsKey(owner.Uid)) return Failure(INVALID_VALUE);
        owner.Posts.Remove(postId);
        votes[owner.Uid] = team;
        return Ok(new JsonObject { ["DeletePost"] = postId });
    }

    /// <summary>One of three rewards, chosen by the server, goes to the mailbox of the current account.</summary>
    JsonObject PresentPointGotcha()
    {
        var awards = new[]
        {
            Tuple.Create("Money", 100, REWARD_RUBY),
            Tuple.Create("Cash", 1, REWARD_CRYSTAL),
            Tuple.Create("Gotcha_Mileage", 5, REWARD_GOTCHA_MILEAGE),
        };
        int idx = random.Next(awards.Length);
        if (current != null) AddPost(current, awards[idx].Item3, awards[idx].Item2, "", SENDER_GAME, "Present point");

        var list = new JsonArray();
        foreach (var award in awards) list.Add(new JsonObject { ["type"] = award.Item1, ["amount"] = award.Item2 });
        return Ok(new JsonObject { ["present_gotcha"] = new JsonObject { ["awards"] = list, ["idx"] = idx } });
    }

    #endregion

    #region Friends

    JsonObject FriendInfo(JsonObject req)
    {
        Account me = Identify(req);
        int type = req["FriendType"] != null ? (int)Long(req["FriendType"]) : FRIEND_ALL;
        var list = new JsonArray();
        if (type == FRIEND_INVITED)
        {
            foreach (Account other in Known(me.InvitedBy)) list.Add(FriendEntry(other, FRIEND_INVITED));
        }
        else if (type == FRIEND_RECOMMEND)
        {
            int max = (int)Long(req["Max"]);
            foreach (Account other in Recommended(me).Take(max > 0 ? max : RECOMMEND_COUNT)) list.Add(FriendEntry(other, FRIEND_RECOMMEND));
        }
        else
        {
            // Min and Max are the first and last index of the page asked for.
            List<Account> friends = Known(me.Friends).ToList();
            int min = Math.Max(0, (int)Long(req["Min"]));
            int last = req["Max"] != null ? (int)Long(req["Max"]) : friends.Count - 1;
            for (int i = min; i <= last && i < friends.Count; i++) list.Add(FriendEntry(friends[i], FRIEND_IN_GAME));
        }
        return Ok(new JsonObject { ["FriendList"] = list, ["FriendType"] = type, ["FriendCountList"] = FriendCounts(me) });
    }

    IEnumerable<Account> Known(IEnumerable<long> uids)
    {
        foreach (long uid in uids.OrderBy(u => u))
        {
            Account account;
            if (accounts.TryGetValue(uid, out account)) yield return account;
        }
    }

    /// <summary>The other players with a team (a leader to lend), who are not friends yet.</summary>
    IEnumerable<Account> Recommended(Account me)
    {
        return accounts.Values.Where(a => a != me && !me.Friends.Contains(a.Uid) && Equipped(a, 0) != null).OrderBy(a => a.Uid);
    }

    JsonArray FriendCounts(Account me)
    {
        return new JsonArray
        {
            new JsonObject { ["Key"] = FRIEND_RECOMMEND, ["Value"] = Math.Min(RECOMMEND_COUNT, Recommended(me).Count()) },
            new JsonObject { ["Key"] = FRIEND_INVITED, ["Value"] = Known(me.InvitedBy).Count() },
            new JsonObject { ["Key"] = FRIEND_ALL, ["Value"] = Known(me.Friends).Count() },
        };
    }

    /// <summary>A friend row; its leader (Character, Weapon) comes from the equipment the friend's client last sent.</summary>
    static JsonObject FriendEntry(Account other, int friendType)
    {
        var entry = new JsonObject
        {
            ["FriendType"] = friendType,
            ["FriendUID"] = other.Uid,
            ["NickName"] = other.NickName,
            ["GlobalRankGrade"] = "",
            ["WeeklyHighScore"] = other.Score,
            ["RaceJoinCoolTime"] = 0,
            ["Version"] = other.Version,
        };
        JsonObject character = Equipped(other, 0);
        if (character != null)
        {
            entry["Character"] = character;
            entry["Weapon"] = Equipped(other, 1, Long(character["SlotNum"]));
            character.Remove("SlotNum");
            (entry["Weapon"] as JsonObject)?.Remove("SlotNum");
        }
        return entry;
    }

    /// <summary>
    /// The item of type (0 character, 1 weapon) in the slot (the first slot holding a character when none is given),
    /// as inventory values: Name, Level, Rank, ReinforceVal, Options, and its SlotNum.
    /// </summary>
    static JsonObject Equipped(Account account, int type, long slot = -1)
    {
        JsonObject found = null;
        foreach (JsonNode node in account.EquipItemInfo)
        {
            var info = node as JsonObject;
            if (info == null || Long(info["Type"]) != type) continue;
            long slotNum = Long(info["SlotNum"]);
            if (slot >= 0 ? slotNum == slot : (found == null || slotNum < Long(found["SlotNum"]))) found = info;
        }
        if (found == null) return null;

        var options = new JsonArray();
        foreach (string option in (Str(found["Options"]) ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) options.Add(option);
        return new JsonObject
        {
            ["Name"] = Str(found["ItemID"]),
            ["Level"] = Long(found["Level"]),
            ["Rank"] = Str(found["Rank"]),
            ["ReinforceVal"] = Long(found["Grade"]),
            ["Options"] = options,
            ["SlotNum"] = Long(found["SlotNum"]),
        };
    }

    Account Other(JsonObject req, Account me)
    {
        Account other;
        long uid = Long(req["FriendUID"]);
        return uid != me.Uid && accounts.TryGetValue(uid, out other) ? other : null;
    }

    /// <summary>An AP gift, once per friend within AP_SEND_COOLTIME seconds, arrives as a post.</summary>
    JsonObject SendAp(JsonObject req)
    {
        Account me = Identify(req);
        Account friend = Other(req, me);
        if (friend == null || !me.Friends.Contains(friend.Uid)) return Failure(FIND_NOT_FOUND_FRIEND_DATA);
        long sentAt;
        if (me.ApSentAt.TryGetValue(friend.Uid, out sentAt) && Now - sentAt < AP_SEND_COOLTIME) return Failure(INVALID_VALUE);

        me.ApSentAt[friend.Uid] = Now;
        AddPost(friend, REWARD_AP, 1, me.NickName, SENDER_FRIEND, "");
        int friendType = req["FriendType"] != null ? (int)Long(req["FriendType"]) : FRIEND_IN_GAME;
        return Ok(new JsonObject { ["ApSendCoolTime"] = new JsonArray { CoolTime(friendType, friend.Uid, AP_SEND_COOLTIME) } });
    }

    JsonObject ApSendCoolTimes(Account me)
    {
        var list = new JsonArray();
        foreach (KeyValuePair<long, long> sent in me.ApSentAt.OrderBy(pair => pair.Key))
        {
            long left = sent.Value + AP_SEND_COOLTIME - Now;
            if (left > 0 && me.Friends.Contains(sent.Key)) list.Add(CoolTime(FRIEND_IN_GAME, sent.Key, left));
        }
        return Ok(new JsonObject { ["ApSendCoolTime"] = list });
    }

    static JsonObject CoolTime(int friendType, long friendUid, long seconds)
    {
        return new JsonObject { ["FriendType"] = friendType, ["FriendUID"] = friendUid, ["CoolTime"] = seconds };
    }

    /// <summary>An invitation to a player who had invited this one makes them friends at once.</summary>
    JsonObject Invite(JsonObject req)
    {
        Account me = Identify(req);
        Account other = Other(req, me);
        if (other == null) return Failure(FIND_NOT_FOUND_FRIEND_DATA);
        if (me.InvitedBy.Remove(other.Uid)) MakeFriends(me, other);
        else if (!me.Friends.Contains(other.Uid)) other.InvitedBy.Add(me.Uid);
        return Ok();
    }

    JsonObject AcceptInvite(JsonObject req)
    {
        Account me = Identify(req);
        Account other = Other(req, me);
        if (other == null || !me.InvitedBy.Remove(other.Uid)) return Failure(FIND_NOT_FOUND_FRIEND_DATA);
        MakeFriends(me, other);
        return Ok();
    }

    JsonObject RejectInvite(JsonObject req)
    {
        Account me = Identify(req);
        return me.InvitedBy.Remove(Long(req["FriendUID"])) ? Ok() : Failure(FIND_NOT_FOUND_FRIEND_DATA);
    }

    JsonObject DeleteFriend(JsonObject req)
    {
        Account me = Identify(req);
        Account other = Other(req, me);
        if (other == null || !me.Friends.Remove(other.Uid)) return Failure(FIND_NOT_FOUND_FRIEND_DATA);
        other.Friends.Remove(me.Uid);
        return Ok();
    }

    static void MakeFriends(Account a, Account b)
    {
        a.Friends.Add(b.Uid);
        b.Friends.Add(a.Uid);
        a.InvitedBy.Remove(b.Uid);
        b.InvitedBy.Remove(a.Uid);
    }

    /// <summary>Another player's slots, as its client last sent them (CHAPacketInfo's EquipItemInfo).</summary>
    JsonObject FriendSlotInfo(JsonObject req)
    {
        Identify(req);
        Account other;
        if (!accounts.TryGetValue(Long(req["FriendUID"]), out other)) return Failure(FIND_NOT_FOUND_USER_DATA);
        return Ok(new JsonObject { ["EquipItemInfo"] = other.EquipItemInfo.DeepClone() });
    }

    #endregion

    #region State, seed and JSON

    /// <summary>What the server keeps, as its state file holds it.</summary>
    sealed class State
    {
        public Dictionary<long, Account> Accounts;
        public Dictionary<string, long> ByKey;
        public Dictionary<long, string> Votes;
        public long NextUid, NextPostId;
    }

    static readonly JsonSerializerOptions StateOptions = new JsonSerializerOptions { IncludeFields = true };
    string stateFile, savedState;

    void LoadState(string file)
    {
        stateFile = file;
        if (file == null || !File.Exists(file)) return;
        savedState = File.ReadAllText(file);
        State state = JsonSerializer.Deserialize<State>(savedState, StateOptions);
        foreach (var pair in state.Accounts) accounts[pair.Key] = pair.Value;
        foreach (var pair in state.ByKey) byKey[pair.Key] = pair.Value;
        foreach (var pair in state.Votes) votes[pair.Key] = pair.Value;
        nextUid = state.NextUid;
        nextPostId = state.NextPostId;
    }

    /// <summary>Writes the state file when what the server keeps has changed since it was last read or written.</summary>
    void SaveState()
    {
        if (stateFile == null) return;
        string text = JsonSerializer.Serialize(new State { Accounts = accounts, ByKey = byKey, Votes = votes, NextUid = nextUid, NextPostId = nextPostId }, StateOptions);
        if (text == savedState) return;
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(stateFile)));
        File.WriteAllText(stateFile, text);
        savedState = text;
    }

    void LoadSeed(string folder)
    {
        seedPosts = SeedFile(folder, "Posts.json")?["PostList"] as JsonArray ?? new JsonArray();
    }

    static JsonObject SeedFile(string folder, string name)
    {
        if (folder == null) return null;
        foreach (string file in new[] { Path.Combine(folder, name), Path.Combine(folder, name + ".txt") })
        {
            if (File.Exists(file)) return JsonNode.Parse(File.ReadAllText(file)) as JsonObject;
        }
        return null;
    }

    static JsonObject Ok(JsonObject data = null)
    {
        data = data ?? new JsonObject();
        data["shSuccess"] = SUCCESS;
        return data;
    }

    static JsonObject Failure(int code)
    {
        return new JsonObject { ["shSuccess"] = code };
    }

    /// <summary>A number, or a string holding one (the client sends UIDs both ways); 0 otherwise.</summary>
    static long Long(JsonNode node)
    {
        var value = node as JsonValue;
        if (value == null) return 0;
        long number;
        double real;
        string text;
        if (value.TryGetValue(out number)) return number;
        if (value.TryGetValue(out real)) return (long)real;
        if (value.TryGetValue(out text) && double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out real)) return (long)real;
        return 0;
    }

    static string Str(JsonNode node)
    {
        string text;
        if (node is JsonValue value && value.TryGetValue(out text)) return text;
        return node?.ToJsonString();
    }

    #endregion
}
