/*
 * Holds one gotcha entry as a Unity component: its kind, slot or weapon, grade, inventory id and
 * table and board positions. GetRank returns Rank when it has been set. Otherwise it falls back by
 * kind to the actor's or weapon's rank, and to "C" for any other kind.
 */
using UnityEngine;


namespace Telreto.FxR
{
    public class GotchaModel : ModelBase
    {
        public GotchaType GotchaType;
        public SlotModel SlotModel;
        public WeaponModel WeaponModel;
        public string Rank = null;

        public bool DrawAble = false;

        public int InvenID;

        public string Grade;

        public int IndexOnTable;
        public int IndexOnBoard;

        public bool GetDrawAble()
        {
            return DrawAble;
        }

        public string GetRank()
        {
            return Rank ?? GetRank(GotchaType);
        }

        private string GetRank(GotchaType t)
        {
            switch (t)
            {
                case GotchaType.ACTOR:
                    // Reached only for ACTOR, so SlotModel and its ActorModel must be set then;
                    // WEAPON likewise needs WeaponModel.
                    return SlotModel.ActorModel.Rank;
                case GotchaType.WEAPON:
                    return WeaponModel.Rank;
            }
            return "C";
        }

        public bool isActor()
        {
            return isActor(GotchaType);
        }
        public bool isActor(GotchaType type)
        {
            if (type == GotchaType.ACTOR) return true;
            else return false;
        }
    }
}
