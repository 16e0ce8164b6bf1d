/*
 * Declares the game's shared integer-backed enumerations for shop products, purchase markets,
 * quest objectives and kinds, rewards, SMS send state, sounds, training prices, usable items and
 * weapons, plus GUI popup, layout and inventory enums and two small interfaces. Some enums pin
 * every value explicitly, while others number members implicitly from their first entry, so
 * reordering members changes the stored numbers.
 */
namespace Telreto.FxR
{
    /// <summary>
    /// Values run without gaps from 0 to 16, so a cast integer outside that range produces an
    /// unnamed value rather than failing.
    /// </summary>
    public enum ProductType
    {
        SHOP_RUBY = 0,
        SHOP_CRYSTAL = 1,
        SHOP_USEABLEITEM = 2,
        SHOP_AP = 3,
        SHOP_GOTCHA = 4,
        SHOP_FRIEND_COOLTIME_REFRESH = 5,
        SHOP_WEAPON_INVENTORY_LIMIT_EXTEND = 6,
        SHOP_CHARACTER_INVENTORY_LIMIT_EXTEND = 7,
        SHOP_OPTION_CHANGE_REFRESH = 8,
        SHOP_SUMMON_STONE_RUBY = 9,
        SHOP_SUMMON_STONE_SILVER = 10,
        SHOP_SUMMON_STONE_GOLD = 11,
        SHOP_DICRECT_PAYMENT = 12,
        SHOP_ACHIEVEMENT_COMPLETE = 13,
        SHOP_QUEST_CHANGE = 14,
        SHOP_REVIVAL = 15,
        SHOP_TELEPORT = 16,
    }

    /// <summary>
    /// Only iOS is pinned at 0, so PLAYSTORE, SK and TEST take 1, 2 and 3 from declaration order.
    /// </summary>
    public enum PurchaseMarket {
        iOS = 0,
        PLAYSTORE,
        SK,
        TEST
    }

    /// <summary>
    /// Unknown is -1 and the named values run from 1 to 81 without gaps, so the default value 0
    /// matches no member.
    /// </summary>
    public enum QuestObjectiveType
    {
        Unknown = -1,
        destroyed_minion = 1,
        destroyed_slime = 2,
        destroyed_multileg = 3,
        destroyed_champion = 4,
        destroyed_air = 5,
        destroyed_barrier = 6,
        destroyed_box = 7,
        destroyed_bat = 8,
        kills = 9,
        money = 10,
        distance = 11,
        combo = 12,
        jumped = 13,
        double_jumped = 14,
        score_kill = 15,
        score = 16,
        hell_score = 17,
        last_stage = 18,
        used_berserk = 19,
        used_revival = 20,
        party_activated = 21,
        gotcha = 22,
        refresh_gotcha = 23,
        character_change = 24,
        weapon_change = 25,
        buy_crystal = 26,
        buy_ruby = 27,
        buy_wing = 28,
        buy_berserk = 29,
        buy_revival = 30,
        buy_shield = 31,
        buy_rubyplus = 32,
        buy_magnet = 33,
        normal_play = 34,
        hell_play = 35,
        character_s_lv = 36,
        character_a_lv = 37,
        character_b_lv = 38,
        character_c_lv = 39,
        weapon_s_lv = 40,
        weapon_a_lv = 41,
        weapon_b_lv = 42,
        weapon_c_lv = 43,
        get_berserk = 44,
        get_revival = 45,
        get_attackspeedUP = 46,
        get_attackpowerUP = 47,
        get_lightning = 48,
        get_magnet = 49,
        Blunt_equip = 50,
        Bow_equip = 51,
        Crossbow_equip = 52,
        Dagger_equip = 53,
        Onehanded_equip = 54,
        Spear_equip = 55,
        Staff_equip = 56,
        Twohanded_equip = 57,
        Wand_equip = 58,
        character_rank_s = 59,
        character_rank_a = 60,
        character_rank_b = 61,
        character_rank_c = 62,
        weapon_rank_s = 63,
        weapon_rank_a = 64,
        weapon_rank_b = 65,
        weapon_rank_c = 66,
        unique_number = 67,
        mileage_gotcha = 68,
        stage = 69,
        character_s = 70,
        character_a = 71,
        character_b = 72,
        character_c = 73,
        weapon_s = 74,
        weapon_a = 75,
        weapon_b = 76,
        weapon_c = 77,
        middle_gotcha = 78,
        high_gotcha = 79,
        YG_Gotcha = 80,
        score_accum = 81
    }

    /// <summary>
    /// Three values are defined: Quest and Unique, and All as 2.
    /// </summary>
    public enum QuestType
    {
        Quest = 0,
        Unique = 1,
        All = 2
    }

    /// <summary>
    /// none is 0, so an uninitialised RewardType field reads as none.
    /// </summary>
    public enum RewardType
    {
        none = 0,
        ruby = 1,
        ap = 2,
        crystal = 3,
        gotcha_Ticket = 4,
        gotcha_Mileage = 5,
        present_Point = 6,
        item = 7,
        summon_Stone_Ruby = 8,
        summon_Stone_Silver = 9,
        summon_Stone_Gold = 10,
        online_Promotion_Coupon = 11,
        in_Game_Coupon = 12
    }

    /// <summary>
    /// DEFAULT is 0, so a fresh value starts in that state until set to SENDOK or SENDFAILE.
    /// </summary>
    public enum SMSSendState
    {
        DEFAULT = 0,
        SENDOK = 1,
        SENDFAILE = 2
    }

    /// <summary>
    /// Members are numbered implicitly from BUTTON at 0, so NONE is 10 rather than the default, and
    /// an unset SoundType reads as BUTTON.
    /// </summary>
    public enum SoundType
    {
        BUTTON = 0,
        CRYSTAL,
        RUBY,
        COIN,
        NORMAL_POPUP,
        LEVEL_UP_POPUP,
        GOOD_POPUP,
        LEVEL_UP,
        GAME_OVER,
        GOTCHA_1,
        NONE,
        TITLE,
        MAIN,
        GOTCHA_2,
        USE_COIN,
        SCORE_NORMAL,
        SCORE_NEW_RECORD
    }

    /// <summary>
    /// Two price kinds, with Ruby as 0 and therefore the default.
    /// </summary>
    public enum TraningPriceType
    {
        Ruby = 0,
        Crystal = 1
    }

    /// <summary>
    /// none is 0, and the five item kinds take 1 through 5.
    /// </summary>
    public enum UseableItemType
    {
        none = 0,
        berserk = 1,
        revival = 2,
        shield = 3,
        rubyplus = 4,
        magnet = 5
    }

    /// <summary>
    /// None is pinned at -1 and the following members count up from Dagger at 0, so Staff ends up
    /// as 8 and the default value is Dagger.
    /// </summary>
    public enum WeaponType {
		None = -1,
		Dagger = 0,
		Onehanded,
		Twohanded,
		Spear,
		Blunt,
		Bow,
		Crossbow,
		Wand,
		Staff
	}
}
namespace Telreto.FxR.GUI
{
    public enum AlertPopupType
    {
        SINGLE = 0,
        DOUBLE = 1
    }

    /// <summary>
    /// Implicit numbering from INFO at 0 makes COMPOSE equal to 8.
    /// </summary>
    public enum GotchaPopupType
    {
        INFO = 0,
        GOTCHA,
        UPGRADE,
        GOTCHA_COMPOSE,
        NEXTINFO,
        OPTIONCHANGE,
        REINFORCE_SUC,
        REINFORCE_FAIL,
        COMPOSE
    }

    public enum HUDVisualType
    {
        NORMAL = 0,
        OUTLINE = 1,
        SHADOW = 2
    }

    public enum InventoryItemType
    {
        ACTOR = 0,
        WEAPON = 1,
        PARTY = 2
    }

    /// <summary>
    /// Four directions, numbered 0 to 3 with HORIZONTAL_LEFT as the default.
    /// </summary>
    public enum ItemAddType
    {
        HORIZONTAL_LEFT = 0,
        HORIZONTAL_RIGHT = 1,
        VERTICAL_TOP = 2,
        VERTICAL_BOTTOM = 3
    }

    /// <summary>
    /// Implementers expose a readable and writable Count and receive a ModelBase through
    /// SetItemInfo.
    /// </summary>
    public interface ItemControllerBase
    {
        int Count { get; set; }

        void SetItemInfo(ModelBase modelToUse);
    }
}
namespace tk2dRuntime
{
    /// <summary>
    /// Implementers report through UsesSpriteCollection whether they use a given
    /// tk2dSpriteCollectionData, and expose ForceBuild as a parameterless method.
    /// </summary>
    public interface ISpriteCollectionForceBuild
    {
        bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);
        void ForceBuild();
    }
}
