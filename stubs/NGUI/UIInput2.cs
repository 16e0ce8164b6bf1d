// Stand-in for the NGUI UI kit: UIInput2, a text input. It holds the typed text (a host types by setting text) and
// shows it on its label when it has one.
using UnityEngine;

public class UIInput2 : MonoBehaviour
{
    [SerializeField] string mText = "";
    [SerializeField] UILabel2 label;

    public string text
    {
        get { return mText; }
        set
        {
            mText = value ?? "";
            if (label != null) label.text = mText;
        }
    }
}
