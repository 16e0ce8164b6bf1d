/*
 * Shows help as a one-item lazy list whose single cell displays a texture chosen by the current
 * tab. Init takes the view, sets the GUI focus to help, sizes cells from texture 0's height, sets
 * up the tab bar, then opens the first tab. Each tab handler stores its tab, highlights it,
 * refreshes the list and scrolls to the top. GetListItem then reads the stored tab to pick the
 * texture and resize the cell and collider to fit it. Enum values serve both as texture indices
 * and as tab-bar indices, so their order must match both.
 */
using UnityEngine;
using Telreto.FxR.GUI;

public class HelpPopupController : ListControllerBase2
{

	private HelpPopupView helpPopupView;
	[SerializeField]
	private TapBase TabMenu;

	/// <summary>
	/// Values run from HelpTabMain = 0 to HelpTabSetting = 6 and are passed as ints to GetTexture
	/// and TapChange; none = 7 marks no tab selected.
	/// </summary>
	public enum HelpTabType
	{
		HelpTabMain,
		HelpTabCharacterWeapon,
		HelpTabSummon,
		HelpReinforce,
		HelpTabSkill,
		HelpTabGameItem,
		HelpTabSetting,
		none
	}

	private HelpTabType helpTabType;

	public override void Init(EntityMetaData metaData)
	{
		base.Init(metaData);

		helpPopupView = view as HelpPopupView;

		if(GUIController.Instance != null) {
			GUIController.Instance.IsFocusing = GUIController.FocusTo.Help;
		}

		// Only the height comes from texture 0; width and depth keep the current cell values until
		// GetListItem resizes the cell to the shown texture.
		CellSize = new Vector3(CellSize.x, helpPopupView.GetTexture(0).height, CellSize.z);
		TabMenu = GetComponent<TapBase>();
		TabMenu.Init();
		// Resetting to none lets the guard in OnTapButton_1_Press pass, so every Init opens the
		// main tab and refreshes the list.
		helpTabType = HelpTabType.none;
		OnTapButton_1_Press();
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		
	}

	public override int GetListItemCount()
	{
		// Each tab is one tall image, so the list always has exactly one cell.
		return 1;
	}


	public override Transform GetListItem(int idx, Transform recycle)
	{
		Transform item = recycle;
		if(item == null) {
			item = MakeItemToAdd();
		}
		// A recycled item may have been deactivated, so it is switched back on before use.
		if(!item.gameObject.activeSelf) {
			item.gameObject.SetActive(true);

		}

		UITexture texture = item.GetComponentInChildren<UITexture>();
		texture.mainTexture = helpPopupView.GetTexture((int)helpTabType);

		// Y scale is set to the texture's pixel height, so a 1200-pixel-tall image gives a
		// 1200-unit cell; X and Z keep the prefab's values.
		texture.transform.localScale = new Vector3(
			texture.transform.localScale.x, texture.mainTexture.height, texture.transform.localScale.z);

		// The collider takes the same size as the texture so that touch covers the whole image.
		BoxCollider collider = item.gameObject.collider as BoxCollider;
		collider.size = texture.transform.localScale;

		// The cell size follows the current texture, so switching tabs changes the scroll height.
		CellSize = texture.transform.localScale;


		return item;
	}

	public void OnTapButton_1_Press(){
		// Tapping the tab that is already selected does nothing, which avoids a refresh and a jump
		// to the top.
		if(helpTabType != HelpTabType.HelpTabMain)
		{
			helpTabType = HelpTabType.HelpTabMain;
			TabMenu.TapChange ((int)helpTabType);
			// Refreshing rebuilds the cell with the new texture; scrolling to index 0 then puts
			// its top edge at the front.
			UiList.RefreshAll();
			UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
		}
	}

	public void OnTapButton_2_Press(){
		if(helpTabType != HelpTabType.HelpTabCharacterWeapon)
		{
			helpTabType = HelpTabType.HelpTabCharacterWeapon;
			TabMenu.TapChange ((int)helpTabType);
			UiList.RefreshAll();
			UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
		}
	}

	public void OnTapButton_3_Press(){
		if(helpTabType != HelpTabType.HelpTabSummon)
		{
			helpTabType = HelpTabType.HelpTabSummon;
			TabMenu.TapChange ((int)helpTabType);
			UiList.RefreshAll();
			UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
		}
	}

	public void OnTapButton_4_Press(){
		if(helpTabType != HelpTabType.HelpReinforce)
		{
			helpTabType = HelpTabType.HelpReinforce;
			TabMenu.TapChange ((int)helpTabType);
			UiList.RefreshAll();
			UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
		}
	}

	public void OnTapButton_5_Press(){
		if(helpTabType != HelpTabType.HelpTabSkill)
		{
			helpTabType = HelpTabType.HelpTabSkill;
			TabMenu.TapChange ((int)helpTabType);
			UiList.RefreshAll();
			UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
		}
	}

	public void OnTapButton_6_Press(){
		if(helpTabType != HelpTabType.HelpTabGameItem)
		{
			helpTabType = HelpTabType.HelpTabGameItem;
			TabMenu.TapChange ((int)helpTabType);
			UiList.RefreshAll();
			UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
		}
	}
	
	public void OnTapButton_7_Press(){
		if(helpTabType != HelpTabType.HelpTabSetting)
		{
			helpTabType = HelpTabType.HelpTabSetting;
			TabMenu.TapChange ((int)helpTabType);
			UiList.RefreshAll();
			UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
		}
	}	
	

	/// <summary>
	/// Closes the open entity popups, except tooltips, through the GUI controller singleton.
	/// </summary>
	private void OnCancelPressed()
	{
		GUIController.Instance.CloseEntityPopupExceptTooltip();
	}

}
