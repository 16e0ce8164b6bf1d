/*
 * Shows a web page inside a popup. After Init, a coroutine waits 0.4 seconds and turns the gaps
 * between the screen frame markers and the popup frame markers into pixel margins. It then opens
 * the native web view at URL within those margins.
 */
using System.Collections;
using UnityEngine;

using Telreto.FxR;
using Telreto.FxR.Api;
using Telreto.FxR.GUI;

/// <summary>
/// Webview controller.
/// </summary>
public class WebviewController : PopupController {

	[SerializeField] private Transform backgroundTransform;
	[SerializeField] private WebViewObject webViewObject;

	[SerializeField] private string URL = "http://www.naver.com/";
	[SerializeField] private string homeURL = "http://www.naver.com/";

	[SerializeField] private Transform top, bottom, left, right;
	[SerializeField] private Transform popupTop, popupBottom, popupLeft, popupRight;

	private float marginLeft;
	private float marginRight;
	private float marginTop;
    private float marginBottom;

	public override void Init(EntityMetaData metaData)
	{
		base.Init(metaData);
		StartCoroutine(OpenWebView(URL));
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

	}

	private IEnumerator OpenWebView(string url) 
	{
		yield return new WaitForSeconds(0.4f);
		UIRoot mRoot = UIRoot.list[0];
		// Converts UI units to pixels: with a 1080-pixel screen and an activeHeight of 720, the
		// ratio is 1.5, so a 40-unit gap gives a 60-pixel margin.
		var ratio = Screen.height / (float)mRoot.activeHeight;

		marginLeft = System.Math.Abs(left.localPosition.x - popupLeft.localPosition.x) * ratio;
		marginRight = System.Math.Abs(right.localPosition.x - popupRight.localPosition.x) * ratio;
		marginTop = System.Math.Abs(top.localPosition.y - popupTop.localPosition.y) * ratio;
        marginBottom = System.Math.Abs(bottom.localPosition.y - popupBottom.localPosition.y) * ratio;
       
		if (Debug.isDebugBuild)
		{
			Debug.Log(ratio.ToString() + " || " + marginLeft + " || " + marginRight + " || " + marginTop+ " || " + marginBottom);
		}

		if (webViewObject != null)
		{
			webViewObject.Init((msg) =>
			{
				Debug.Log(string.Format("CallFromJS[{0}]", msg));
			});
		}
        
		// The int casts truncate margins to whole pixels.
		webViewObject.SetMargins((int)marginLeft, (int)marginTop, (int)marginRight, (int)marginBottom);
		webViewObject.LoadURL(url);
		webViewObject.SetOpenURL(homeURL);
		webViewObject.SetVisibility(true);
	}
	

	public void OnCloseButtoon()
	{
		OnCancelPressed();
	}

	private void OnOpenURLPressed()
    {
        // Opens homeURL outside the app, while the close button goes through the popup's cancel
        // path.
        Application.OpenURL(homeURL);
    }
}
