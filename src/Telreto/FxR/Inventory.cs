/*
 * Enumerates award kinds, inventory categories and gotcha result types. InventoryType pins none to
 * -1 and the real categories to 0 through 2, so default(InventoryType) is character, while
 * GotchaType puts EMPTY at 0.
 */
using UnityEngine;

namespace Telreto.FxR {
    public enum AwardTypeEnum {
        Image,
        Text,
        Ap,
        Money,
        Cash,
        Weapon,
        Character,
        Gotcha_ticket,
        Gotcha_Mileage,
        Berserk,
        Revival,
        Shield,
        Rubyplus,
        Magnet,
        Present_point,
        Etc,
        yg_win_13_ticket,
        realMoney,
        None
    };

    public enum InventoryType {
        none = -1,
        character = 0,
        weapon = 1,
        useable = 2
    };

    public enum GotchaType {
        EMPTY = 0,
        ACTOR = 1,
        WEAPON = 2
    };
}
