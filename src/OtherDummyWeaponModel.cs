using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR;

/// <summary>
/// Builds the weapon fields for another player's slot; cooltime is taken straight from the base
/// weapon table.
/// </summary>
public class OtherDummyWeaponModel
{
	private Hashtable baseInfo;
	
	private string id;
	
	private double cooltime;
	
	private double attack;
	
	private string rank;
	
	private string level;
	
	private string reinforceVal;
	
	ArrayList optionList = new ArrayList();
	
	public OtherDummyWeaponModel()
	{
		
	}
	
	/// <summary>
	/// Follows the same input rules as the actor version: a numeric level, a known id, an empty
	/// reinforce value meaning 0 and an empty rank meaning the base-table rank.
	/// </summary>
	public void CalcWeaponData(string id, string level, string reinforceVal, string rank, string options)
	{
		Hashtable BaseTable = ModelManager.Instance.LocalDataStorage.WeaponBaseHashTable["weapon"] as Hashtable;
		baseInfo = BaseTable[id] as Hashtable;
		
		this.id = id;
		this.level = level;
		this.reinforceVal = reinforceVal == string.Empty ? "0" : reinforceVal;
		this.attack = OfflineManager.Instance.GetCalcAttack(id, Convert.ToInt32(level), Convert.ToInt32(this.reinforceVal), 1);
		this.cooltime = Convert.ToDouble(baseInfo["Cooltime"]);
		this.rank = rank == string.Empty ? baseInfo["Rank"].ToString() : rank;
		
		// A null options string gives no options.
		optionList.Clear();
		if(options != null)
		{
			optionList.AddRange(options.Split(';'));
		}
		
	}
	
	public Hashtable ToHashtable()
	{
		Hashtable Table = new Hashtable()
		{
			{"Name", id},
			{"Cooltime", cooltime},
			{"Attack", attack},
			{"Rank", rank},
			{"Level", level},
			{"ReinforceVal", reinforceVal},
			{"Options", optionList}
		};
		
		return Table;
		
	}
}
