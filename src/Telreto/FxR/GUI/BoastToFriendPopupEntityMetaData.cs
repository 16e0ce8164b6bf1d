/*
 * Typed metadata for the boast popup, storing PrvScore under the prv_score key that
 * BoastToFriendController.Init reads.
 */
namespace Telreto.FxR.GUI
{
    public class BoastToFriendPopupEntityMetaData : PopupEntityMetaData
    {
        public BoastToFriendPopupEntityMetaData()
        {
        }

        public int PrvScore
        {
            get
            {
                return (int)this["prv_score"];
            }
            set
            {
                this["prv_score"] = value;
            }
        }
    }
}
