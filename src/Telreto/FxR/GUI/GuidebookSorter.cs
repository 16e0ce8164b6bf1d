/*
 * Provides the sort dropdown for the guidebook lists. SwitchDropdownList fills the popup from
 * localized text keyed by list type and restores the saved sort index from storage; the label is
 * set one frame later. OnSelectionChange stores the chosen index. For actor and weapon it sorts
 * the id lists in GuidebookStorage and saves the index there; for party it only saves the index in
 * PartyStorage. Both paths raise SortingChanged so listeners can redraw. Start loads the actor
 * list and applies the saved sort.
 */
using UnityEngine;
using System.Collections;

namespace Telreto.FxR.GUI
{
	public class GuidebookSorter : ControllerBase
	{
		[SerializeField]
		private UIPopupList2 popup;
		[SerializeField]
		private UILabel2 selectedLabel;
		[SerializeField]
		private UISprite downMark;
		[SerializeField]
		private GuidebookListController guidebookListController;
		/// <summary>
		/// savedId indexes both SortBy and the actor/weapon dropdown; savedPartyId is the party
		/// dropdown's index.
		/// </summary>
		private int savedId = 0;
		private int savedPartyId = 0;

		/// <summary>
		/// Raised after every selection change, including party changes, where no sorting happens
		/// in this class.
		/// </summary>
		public event System.Action SortingChanged;

		GuidebookListController.GuidebookItemType selectedListType;

		/// <summary>
		/// SortList matches the popup's selectedId against these values, so the actor/weapon
		/// dropdown text must list entries in this order: 0 Rank, 1 Name, 2 Number, 3 Attack, 4
		/// Speed, 5 Type.
		/// </summary>
		private enum SortBy
		{ Rank, Name, Number, Attack, Speed, Type, }

		public override void Init (EntityMetaData metaData)
		{
			base.Init (metaData);
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();

		}

		public void OnSelectionChange()
		{
			if(selectedListType != GuidebookListController.GuidebookItemType.Party)
			{
				savedId = popup.selectedId;
				SortList();

				if(ModelManager.Instance.GuidebookStorage != null)
					ModelManager.Instance.GuidebookStorage.savedSortId = savedId;

				if(SortingChanged != null) {
					SortingChanged();
				}
			}
			else
			{
				savedPartyId = popup.selectedId;
				
				if(ModelManager.Instance.PartyStorage != null)
					ModelManager.Instance.PartyStorage.savedPartySortId = savedPartyId;
				
				if(SortingChanged != null) {
					SortingChanged();
				}
			}
		}

		public void SortList()
		{
			GuidebookStorage storage = ModelManager.Instance.GuidebookStorage;
			// Both hero and weapon ids are sorted whichever tab is shown. For example, savedId 3
			// sorts both by attack; a value outside 0–5 sorts nothing.
			switch(savedId)
			{
			case (int)SortBy.Number:
				storage.heroIds.Sort(storage.SortByNumber);
				storage.weaponIds.Sort(storage.SortByNumber);
				break;
			case (int)SortBy.Rank:
				storage.heroIds.Sort(storage.SortByActorRank);
				storage.weaponIds.Sort(storage.SortByWeaponRank);
				break;
			case (int)SortBy.Attack:
				storage.heroIds.Sort(storage.SortByActorAttack);
				storage.weaponIds.Sort(storage.SortByWeaponAttack);
				break;
			case (int)SortBy.Name:
				storage.heroIds.Sort(storage.SortByActorName);
				storage.weaponIds.Sort(storage.SortByWeaponName);				
				break;
			case (int)SortBy.Type:
				storage.heroIds.Sort(storage.SortByActorPrefer);
				storage.weaponIds.Sort(storage.SortByWeaponType);
				break;
			case (int)SortBy.Speed:
				storage.heroIds.Sort(storage.SortByActorSpeed);
				storage.weaponIds.Sort(storage.SortByWeaponSpeed);
				break;
			}
		}

		public void Start()
		{
			SwitchDropdownList(GuidebookListController.GuidebookItemType.Actor);
			// Runs after SwitchDropdownList has loaded savedId from storage, so the saved order is
			// applied at startup.
			SortList();
		}
		
		public void SwitchDropdownList(GuidebookListController.GuidebookItemType guidebookType)
		{
			selectedListType = guidebookType;
			
			// Items are cleared first so that switching list types replaces the entries rather
			// than adding to them.
			popup.items.Clear();
			
			// The key ends with the enum member name, e.g. Actor gives
			// "Guidebook.ListOverlayPanel.DropdownListActor".
			ArrayList nameList = TextManager.Instance.GetValue<ArrayList>("Guidebook.ListOverlayPanel.DropdownList" + guidebookType.ToString());
			foreach(object name in nameList) {
				popup.items.Add(name as string);
			}

			if(guidebookType != GuidebookListController.GuidebookItemType.Party)
			{
				if(ModelManager.Instance.GuidebookStorage != null)
					savedId = ModelManager.Instance.GuidebookStorage.savedSortId;

				// The label is set in a coroutine; the float yield waits one frame, not one
				// second.
				StartCoroutine(RenameDefaultValue(guidebookType));
			}
			else
			{
				if(ModelManager.Instance.PartyStorage != null)
					savedPartyId = ModelManager.Instance.PartyStorage.savedPartySortId;

				StartCoroutine(PartyDefaultValue(guidebookType));
			}
		}

		IEnumerator RenameDefaultValue(GuidebookListController.GuidebookItemType guidebookType)
		{
			yield return 1f;

			ArrayList nameList = TextManager.Instance.GetValue<ArrayList>("Guidebook.ListOverlayPanel.DropdownList" + guidebookType.ToString());
			// savedId must be a valid index into the localized list, or this lookup throws.
			selectedLabel.text = nameList[savedId] as string;
		}

		IEnumerator PartyDefaultValue(GuidebookListController.GuidebookItemType guidebookType)
		{
			yield return 1f;

			ArrayList nameList = TextManager.Instance.GetValue<ArrayList>("Guidebook.ListOverlayPanel.DropdownList" + guidebookType.ToString());
			// The party label always shows the first entry, whatever savedPartyId holds.
			selectedLabel.text = nameList[0] as string;
		}
	}

}
