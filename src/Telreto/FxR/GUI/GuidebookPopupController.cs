/*
 * Runs a guidebook popup with three tabs: actor, weapon and party. Init refreshes guidebook and
 * party storage before base init. It disables every UIPanel under the parent while it finds its
 * child list controllers and sorters, shows the actor/weapon panel, then enables the panels again.
 * Optional metadata "TapPos" picks the starting tab and "PartyID" centres the party list. A tab
 * switch, from a tagged button or from the A/B/C handlers, writes one list type into both list
 * controllers, updates the collected-count label, highlights the button and swaps which panel and
 * sorter is active.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class GuidebookPopupController : PopupController
	{

		private GuidebookPopupView guidebookPopupView;
		private GuidebookListController guidebookListController;
		private GuidebookPartyListController guidebookPartyListController;

		[SerializeField]
		private GameObject actorWeaponPanel;
		[SerializeField]
		private GameObject partyPanel;


		private GuidebookSorter guidebookSorter;
		private GuidebookPartySorter guidebookPartySorter;

		private GuidebookStorage guidebookStorage;

		[SerializeField]
		private TapBase TapMenu;
		/// <summary>
		/// Tab picked through TapPos or the A/B/C handlers; it is tracked apart from the list
		/// controller's ListType, which TabChange compares against.
		/// </summary>
		private GuidebookListController.GuidebookItemType SelectTap = GuidebookListController.GuidebookItemType.Actor;

		private UIPanel[] panels = null;

		public void Start()
		{

		}

		public override void Init(EntityMetaData metaData)
		{

			guidebookStorage = ModelManager.Instance.GuidebookStorage;

			guidebookStorage.RefreshStorage(true);
			ModelManager.Instance.GuidebookStorage.CollectDataRefresh();
			ModelManager.Instance.PartyStorage.GetPartyList();
			ModelManager.Instance.PartyStorage.setPartyCollect();

			base.Init (metaData);

			// The panels are gathered from the parent, so sibling objects' panels are included;
			// they stay disabled until the setup below reaches the loop that enables them again.
			panels = this.transform.parent.GetComponentsInChildren<UIPanel>();
			foreach(UIPanel panel in panels){
				panel.enabled = false;
			}

			guidebookPopupView = view as GuidebookPopupView;
			guidebookListController = GetComponentInChildren<GuidebookListController>();
			guidebookPartyListController = GetComponentInChildren<GuidebookPartyListController>();
			guidebookSorter = GetComponentInChildren<GuidebookSorter>();
			guidebookPartySorter = GetComponentInChildren<GuidebookPartySorter>();

			if(guidebookStorage != null) {
				SetCollectedNumber(GuidebookListController.GuidebookItemType.Actor);
			}

			if(guidebookPopupView != null) {
				guidebookPopupView.SelectButton(GuidebookListController.GuidebookItemType.Actor);
			}

			// With no list controller, Init stops here, so the panels stay disabled and TapPos and
			// PartyID are ignored.
			if(guidebookListController == null) return;

			actorWeaponPanel.SetActive(true);
			partyPanel.SetActive(false);

			if(ModelManager.Instance.PartyStorage != null)
				ModelManager.Instance.PartyStorage.PartyVerifying();

			foreach(UIPanel panel in panels){
				panel.enabled = true;
			}

			// TapPos must hold a boxed int. Values 0, 1 and 2 map to Actor, Weapon and Party; any
			// other value leaves SelectTap unchanged but is still passed to TapChange.
			if(metaData["TapPos"] != null)
			{
				int tap = (int)metaData["TapPos"];
				TapMenu.Init();
				switch(tap){
				case 0:
					SelectTap = GuidebookListController.GuidebookItemType.Actor;
					break;
				case 1:
					SelectTap = GuidebookListController.GuidebookItemType.Weapon;
					break;
				case 2:
					SelectTap = GuidebookListController.GuidebookItemType.Party;
					break;
				}

				TapMenu.TapChange(tap);
				// TabChange acts only when the type differs from the list's current ListType, so
				// TapPos 0 on a list already showing Actor only changes the highlight.
				TabChange(SelectTap);
			}

			// PartyID is read with "as string", so a non-string value centres the list on null,
			// just as when the key is missing.
			if(metaData["PartyID"] != null)
			{
				guidebookPartyListController.SetCenterForList(metaData["PartyID"] as string);
			}
			else
			{
				guidebookPartyListController.SetCenterForList(null);
			}
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}

		/// <summary>
		/// The pressed button must carry a StringTag, whose text names the tab.
		/// </summary>
		public void OnTabButtonPressed(GameObject sender)
		{
			string tabType = sender.GetComponent<StringTag>().StrTag;
			TabChange(tabType);
		}

		private void TabChange(string tab)
		{
			// The tag is upper-cased before parsing, and Actor is the fallback when parsing fails.
			GuidebookListController.GuidebookItemType type = EnumParser.Parse<GuidebookListController.GuidebookItemType>(tab.ToUpper(), GuidebookListController.GuidebookItemType.Actor);

			// Only the main list controller's type is compared, and both controllers are then
			// given the same type.
			if(type != guidebookListController.ListType) {
				guidebookListController.ListType = type;
				guidebookPartyListController.ListType = type;

				SetCollectedNumber(type);

				guidebookPopupView.SelectButton( type );
				// Actor and Weapon share one panel and the GuidebookSorter; Party has its own
				// panel and GuidebookPartySorter.
				switch(type)
				{
				case GuidebookListController.GuidebookItemType.Actor:
				case GuidebookListController.GuidebookItemType.Weapon:
					partyPanel.SetActive(false);
					actorWeaponPanel.SetActive(true);

					if(guidebookSorter != null)
						guidebookSorter.SwitchDropdownList(type);
					break;
				case GuidebookListController.GuidebookItemType.Party:
					actorWeaponPanel.SetActive(false);
					partyPanel.SetActive(true);

					if(guidebookPartySorter != null)
						guidebookPartySorter.SwitchDropdownList(type);

					break;
				}
			}
		}


		/// <summary>
		/// Does the same as the string overload but takes the type directly, so both overloads must
		/// change together. The TapPos path and the A/B/C handlers use this one.
		/// </summary>
		private void TabChange(GuidebookListController.GuidebookItemType _type)
		{
			GuidebookListController.GuidebookItemType type = _type;

			if(type != guidebookListController.ListType) {
				guidebookListController.ListType = type;
				guidebookPartyListController.ListType = type;

				SetCollectedNumber(type);

				guidebookPopupView.SelectButton( type );
				switch(type)
				{
				case GuidebookListController.GuidebookItemType.Actor:
				case GuidebookListController.GuidebookItemType.Weapon:
					partyPanel.SetActive(false);
					actorWeaponPanel.SetActive(true);

					if(guidebookSorter != null)
						guidebookSorter.SwitchDropdownList(type);
					break;
				case GuidebookListController.GuidebookItemType.Party:
					actorWeaponPanel.SetActive(false);
					partyPanel.SetActive(true);

					if(guidebookPartySorter != null)
						guidebookPartySorter.SwitchDropdownList(type);

					break;
				}
			}
		}

		/// <summary>
		/// Actor and weapon counts come from guidebookStorage, which Init assigns first; party
		/// counts come from PartyStorage.
		/// </summary>
		private void SetCollectedNumber(GuidebookListController.GuidebookItemType type)
		{
			switch(type)
			{
			case GuidebookListController.GuidebookItemType.Actor:
				guidebookPopupView.SetCountLabel(guidebookStorage.getActerCollectCount() , guidebookStorage.ActorCount, type);
				break;
			case GuidebookListController.GuidebookItemType.Weapon:
				guidebookPopupView.SetCountLabel(guidebookStorage.getWeaponCollectCount(), guidebookStorage.WeaponCount, type);
				break;
			case GuidebookListController.GuidebookItemType.Party:
				guidebookPopupView.SetCountLabel(ModelManager.Instance.PartyStorage.CollectedPartySize, ModelManager.Instance.PartyStorage.PartyListSize, type);
				break;
			}
		}


		/// <summary>
		/// TapMenu.Init runs on every press, even for the current tab. The TapChange indices 0, 1
		/// and 2 match the TapPos mapping in Init.
		/// </summary>
		public void OnTapButton_A(){
			TapMenu.Init();
			if(SelectTap != GuidebookListController.GuidebookItemType.Actor)
			{
				SelectTap = GuidebookListController.GuidebookItemType.Actor;
				TapMenu.TapChange (0);
				TabChange(SelectTap);
			}
		}

		public void OnTapButton_B(){
			TapMenu.Init();
			if(SelectTap != GuidebookListController.GuidebookItemType.Weapon)
			{
				SelectTap = GuidebookListController.GuidebookItemType.Weapon;
				TapMenu.TapChange (1);
				TabChange(SelectTap);
			}
		}

		public void OnTapButton_C(){
			TapMenu.Init();
			if(SelectTap != GuidebookListController.GuidebookItemType.Party)
			{
				SelectTap = GuidebookListController.GuidebookItemType.Party;
				TapMenu.TapChange (2);
				TabChange(SelectTap);
			}
		}

		/// <summary>
		/// Virtual, so a subclass can change what closing does.
		/// </summary>
		public virtual void OnClosePressed()
		{
			GUIController.Instance.CloseEntityPopupExceptTooltip();
		}


	}
}
