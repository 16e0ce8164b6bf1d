/*
 * Popup controller with one action beyond the inherited behavior: OnGoGotchaShopPressed closes
 * every entity popup, then opens the page at gotchaShopPath with no metadata.
 */
using UnityEngine;
using Telreto.FxR;
using Telreto.FxR.GUI;

public class SummonInfoController : PopupController
{
	[SerializeField]
	private string gotchaShopPath;

	public override void Init(EntityMetaData metadata)
	{
		base.Init(metadata);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	private void OnGoGotchaShopPressed()
	{
		GUIController.Instance.CloseEntityAllPopups();
		GUIController.Instance.OpenEntityPage(gotchaShopPath, null);
	}

	public override void OnCancelPressed()
	{
		base.OnCancelPressed();
	}
}
