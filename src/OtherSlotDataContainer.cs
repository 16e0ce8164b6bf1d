/*
 * Holds another player's slot as plain strings, one actor and one weapon, and turns them into a
 * SlotModel in the scene. Callers fill the properties, normally after Init has set every entry to
 * an empty string. MakeSlotModel then passes the strings to the two dummy models: CalcActorData
 * and CalcWeaponData work out attack, speed and cooltime from the base tables. Their ToHashtable
 * output goes to the ActorModel and WeaponModel components that MakeSlotModel attaches. One
 * GameObject per slot number is reused across calls.
 */
using UnityEngine;
using Telreto.FxR;
using Telreto.FxR.GUI;

/// <summary>
/// Holds one slot of another player's party. Each array has one entry per table type, indexed by
/// InventoryItemType, and array size 2 assumes that ACTOR and WEAPON are 0 and 1.
/// </summary>
public class OtherSlotDataContainer
{
	private int slotNum;
	
	private string[] itemID;
	
	private string[] level;
	
	private string[] rank;
	
	private string[] reinforceVal;
	
	private string[] options;
	
	private OtherDummyActorModel actorModel;
	
	private OtherDummyWeaponModel weaponModel;
	
	/// <summary>
	/// Every array entry starts as null, and Init turns them into empty strings. MakeSlotModel
	/// tests the actor and weapon IDs for both null and empty, so it works either way.
	/// </summary>
	public OtherSlotDataContainer(int slotNum)
	{
		this.slotNum = slotNum;
		itemID = new string[2];
		level = new string[2];
		rank = new string[2];
		reinforceVal = new string[2];
		options = new string[2];
		
		actorModel = new OtherDummyActorModel();
		weaponModel = new OtherDummyWeaponModel();
	}
	
	/// <summary>
	/// The dummy models accept empty strings for rank and reinforce value. An empty level, though,
	/// reaches Convert.ToInt32 and throws FormatException, so every item that has an ID needs a
	/// level before MakeSlotModel runs.
	/// </summary>
	public void Init()
	{
		for(int i = 0; i < itemID.Length; i++)
		{
			itemID[i] = string.Empty;
		}
		
		for(int i = 0; i < level.Length;i++)
		{
			level[i] = string.Empty;
		}
		
		for(int i = 0; i < options.Length;i++)
		{
			options[i] = string.Empty;
		}
		
		for(int i = 0; i < rank.Length;i++)
		{
			rank[i] = string.Empty;
		}
		
		for(int i = 0; i < reinforceVal.Length;i++)
		{
			reinforceVal[i] = string.Empty;
		}
	}
	
	public int SlotNum
	{
		get
		{
			return slotNum;
		}
	}
	
	public string CharacterItemID
	{
		get { return itemID[(int)InventoryItemType.ACTOR]; }
		set { itemID[(int)InventoryItemType.ACTOR] = value; }	
	}
	
	public string CharacterLevel
	{
		get { return level[(int)InventoryItemType.ACTOR]; }
		set { level[(int)InventoryItemType.ACTOR] = value; }	
	}
	
	public string CharacterRank
	{
		get { return rank[(int)InventoryItemType.ACTOR]; }
		set { rank[(int)InventoryItemType.ACTOR] = value; }	
	}
	
	public string CharacterReinforceVal
	{
		get { return reinforceVal[(int)InventoryItemType.ACTOR]; }
		set { reinforceVal[(int)InventoryItemType.ACTOR] = value; }	
	}
	
	public string CharacterOption
	{
		get { return options[(int)InventoryItemType.ACTOR]; }
		set { options[(int)InventoryItemType.ACTOR] = value; }	
	}
	
	
	public string WeaponItemID
	{
		get { return itemID[(int)InventoryItemType.WEAPON]; }
		set { itemID[(int)InventoryItemType.WEAPON] = value; }	
	}
	
	public string WeaponLevel
	{
		get { return level[(int)InventoryItemType.WEAPON]; }
		set { level[(int)InventoryItemType.WEAPON] = value; }	
	}
	
	public string WeaponRank
	{
		get { return rank[(int)InventoryItemType.WEAPON]; }
		set { rank[(int)InventoryItemType.WEAPON] = value; }	
	}
	
	public string WeaponReinforceVal
	{
		get { return reinforceVal[(int)InventoryItemType.WEAPON]; }
		set { reinforceVal[(int)InventoryItemType.WEAPON] = value; }	
	}
	
	public string WeaponOptions
	{
		get { return options[(int)InventoryItemType.WEAPON]; }
		set { options[(int)InventoryItemType.WEAPON] = value; }	
	}
	
	public SlotModel MakeSlotModel()
	{
		// Without an actor ID nothing is built and null comes back, even when a weapon ID is set.
		if(CharacterItemID == null || CharacterItemID == string.Empty)
		{
			return null;
		}
		
		// The root is looked up by name, so slot 3 always works with TempOtherSlotModel3.
		// GameObject.Find only sees active objects, so an inactive root leads to a second object
		// with the same name.
		GameObject otherModel = GameObject.Find("TempOtherSlotModel" + slotNum);
		if(otherModel == null)
		{
			otherModel = new GameObject("TempOtherSlotModel" + slotNum);
			
		}
		else
		{
			for(int i = 0; i < otherModel.transform.childCount; i++)
			{
				// Destroy is deferred to the end of the frame, so the old children still exist and
				// are still counted while this loop runs. That keeps childCount stable and lets
				// every index be visited.
				GameObject.Destroy(otherModel.transform.GetChild(i).gameObject);
			}
		}
		
		// A fresh child named after the actor ID carries both the ActorModel and the WeaponModel.
		// Because it is new, the GetComponent checks below always add the components.
		GameObject otherModel2 = new GameObject(CharacterItemID);
		otherModel2.transform.parent = otherModel.transform;
		
		if(otherModel2.GetComponent<ActorModel>() == null)
		{
			otherModel2.AddComponent<ActorModel>();
		}
		
		if(otherModel2.GetComponent<WeaponModel>() == null)
		{
			otherModel2.AddComponent<WeaponModel>();
		}
		
		SlotModel slotModel = otherModel.GetComponent<SlotModel>();
		if(slotModel == null)
		{
			slotModel = otherModel.AddComponent<SlotModel>();
		}
		
		if(slotModel != null)
		{
			
			actorModel.CalcActorData(CharacterItemID, CharacterLevel, CharacterReinforceVal, CharacterRank,
				CharacterOption);
			
			slotModel.ActorModel = otherModel2.GetComponent<ActorModel>();
			slotModel.ActorModel.Init(actorModel.ToHashtable());
			
			
			// Without a weapon ID the slot gets no WeaponModel reference, although the component
			// stays on the child object.
			if(WeaponItemID != null && WeaponItemID != string.Empty)
			{
				weaponModel.CalcWeaponData(WeaponItemID, WeaponLevel, WeaponReinforceVal, WeaponRank, WeaponOptions);
				
				slotModel.WeaponModel = otherModel2.GetComponent<WeaponModel>();
				slotModel.WeaponModel.Init(weaponModel.ToHashtable());
			}
			else
			{
				slotModel.WeaponModel = null;
			}
			
			return slotModel;
		}
		
		
		return null;
	}
	

}
