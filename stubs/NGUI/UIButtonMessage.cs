// Stand-in for the NGUI UI kit: UIButtonMessage. When the event named by its trigger reaches its object
// (OnClick, OnDoubleClick, OnPress(true/false), OnHover(true/false)) while it is enabled, it sends functionName to
// target (its own object when target is null) with its own object as the argument; with includeChildren, to every
// active object under target too. A host presses a button with SendMessage("OnClick") on the button's object.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        OnDoubleClick,
    }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;
    public bool includeChildren;

    /// <summary>Acts as if the event t reached the button.</summary>
    public void Trig(Trigger t)
    {
        if (enabled && t == trigger) Send();
    }

    void OnClick()
    {
        Trig(Trigger.OnClick);
    }

    void OnDoubleClick()
    {
        Trig(Trigger.OnDoubleClick);
    }

    void OnPress(bool isPressed)
    {
        Trig(isPressed ? Trigger.OnPress : Trigger.OnRelease);
    }

    void OnHover(bool isOver)
    {
        Trig(isOver ? Trigger.OnMouseOver : Trigger.OnMouseOut);
    }

    void Send()
    {
        if (string.IsNullOrEmpty(functionName)) return;
        GameObject receiver = target != null ? target : gameObject;
        if (includeChildren)
        {
            foreach (Transform t in receiver.GetComponentsInChildren<Transform>())
                t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
