// Stand-in for the Unity engine: the immediate-mode GUI (GUI, GUIContent). No GUI is drawn or clicked here, so a
// text area gives back its text unchanged and a button is never pressed.
namespace UnityEngine
{
    public static class GUI
    {
        public static string TextArea(Rect position, string text)
        {
            return text;
        }

        public static bool Button(Rect position, string text)
        {
            return false;
        }
    }

    public class GUIContent
    {
    }
}
