// Stand-in for the native web-view plug-in: WebViewObject, a platform web view laid over the game. It holds the
// page URL, the link URL, the margins and the visibility, and shows nothing.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    Action<string> callback;
    string url;
    string openUrl;
    int left, top, right, bottom;
    bool visible;

    /// <summary>Creates the view; callback would receive the page's messages (none come).</summary>
    public void Init(Action<string> callback)
    {
        this.callback = callback;
    }

    public void LoadURL(string url)
    {
        this.url = url;
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        this.left = left;
        this.top = top;
        this.right = right;
        this.bottom = bottom;
    }

    public void SetOpenURL(string url)
    {
        openUrl = url;
    }

    public void SetVisibility(bool visibility)
    {
        visible = visibility;
    }
}
