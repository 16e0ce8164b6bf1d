/*
 * Button-message component that holds a serialized popup reference and an empty touch-blocker
 * handler.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class ClosePopupMessage : UIButtonMessage
    {
        [SerializeField]
        private PopupController popup;

        public void OnTouchBlockerPressed()
        {
            // ポップアップが開いている間は何もしないようにタッチブロッカーに適用しているイベントメソッド
        }


    }

}
