/*
 * Sets the popup title from the "TopBar.NoticePop" text after the base view initializes.
 */
using UnityEngine;
using Telreto.FxR;
using Telreto.FxR.GUI;

public class WebviewView : PopupView {

	[SerializeField]
	private UILabel2 title;

	public override void Init()
	{
		base.Init();
		title.text = TextManager.Instance["TopBar.NoticePop"];
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

}
