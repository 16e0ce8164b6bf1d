using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR;

/// <summary>
/// Builds the actor fields for another player's slot in the Hashtable form that ActorModel.Init
/// reads.
/// </summary>
public class OtherDummyActorModel
{
	private Hashtable baseInfo;
	
	private string id;
	
	private double speed;
	
	private double attack;
	
	private string rank;
	
	private string level;
	
	private string reinforceVal;
	
	ArrayList optionList = new ArrayList();
	
	public OtherDummyActorModel()
	{
		
	}
	
	/// <summary>
	/// Level must be a numeric string and id must exist in the base actor table, or this throws.
	/// An empty reinforce value counts as 0 and an empty rank falls back to the base-table rank.
	/// </summary>
	public  void CalcActorData(string id, string level, string reinforceVal, string rank, string options)
	{
		Hashtable BaseTable = ModelManager.Instance.LocalDataStorage.ActorBaseHashTable["actor"] as Hashtable;
		baseInfo = BaseTable[id] as Hashtable;
		
		this.id = id;
		this.level = level;
		this.reinforceVal = reinforceVal == string.Empty ? "0" : reinforceVal;
		// The final argument selects the attack calculation; actors pass 0 and weapons pass 1.
		this.attack = OfflineManager.Instance.GetCalcAttack(id, Convert.ToInt32(level), Convert.ToInt32(this.reinforceVal), 0);
		this.speed = OfflineManager.Instance.GetCalcSpeed(id, Convert.ToInt32(level), Convert.ToInt32(this.reinforceVal));
		this.rank = rank == string.Empty ? baseInfo["Rank"].ToString() : rank;
		
		// Options are ';'-separated. A null string gives no options, and an empty string becomes
		// a single empty entry.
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
			{"Speed", speed},
			{"Attack", attack},
			{"Rank", rank},
			{"Level", level},
			{"ReinforceVal", reinforceVal},
			{"Options", optionList}
		};
		
		return Table;
		
	}
	
}
