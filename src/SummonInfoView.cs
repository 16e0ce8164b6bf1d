/*
 * Popup view that sets its optional button label to the "Main.StableLabels.GotchakReady" text
 * before the base view initializes.
 */
using UnityEngine;
using Telreto.FxR;
using Telreto.FxR.GUI;

public class SummonInfoView : PopupView
{
	[SerializeField]
	private UILabel2 buttonLabel;

	public override void Init()
	{
		if (buttonLabel != null)
		{
			buttonLabel.text = TextManager.Instance["Main.StableLabels.GotchakReady"];
		}
		base.Init();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

    
}
