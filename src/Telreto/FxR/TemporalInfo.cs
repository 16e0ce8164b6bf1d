/*
 * Snapshots of an actor's or weapon's stats taken before a change. SetPrevious attaches the
 * snapshot to the live model and flags whether its level rose, so later code can compare old and
 * new values.
 */
using UnityEngine;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using Telreto.FxR.Util;

namespace Telreto.FxR
{
	public class TemporalActorInfo
	{
		public int Level;
		public float Speed;
		public float Attack;
		public int ReinforceVal;
		public List<string> OptionList;
	
		public TemporalActorInfo( int level, float speed, float attack, int reinforceVal, List<string> op )
		{
			Level = level;
			Speed = speed;
			Attack = attack;
			ReinforceVal = reinforceVal;
			// The option list is copied, so later edits to the caller's list do not alter the
			// snapshot; op must not be null.
			OptionList = new List<string>(op);
		}
		
		public void SetPrevious(ActorModel actor)
		{
			if(ModelManager.Instance.InventoryStorage != null)
			{
				// A snapshot at level 3 against an actor now at level 4 sets the flag, while an
				// equal or lower level clears it. Nothing is written while InventoryStorage is
				// null.
				if(this.Level < actor.Level)
				{
					actor.ActorLevelChanged = true;
				}
				else
				{
					actor.ActorLevelChanged = false;
				}
				
				actor.PrevActorModel = this;
			}
		}
	}
	public class TemporalWeaponInfo
	{
		public int Level;
		public float Cooltime;
		public float Attack;
		public int ReinforceVal;
		public List<string> OptionList;
		public TemporalWeaponInfo( int level, float cooltime, float attack, int reinforceVal, List<string> op )
		{
			Level = level;
			Cooltime = cooltime;
			Attack = attack;
			ReinforceVal = reinforceVal;
			OptionList = new List<string>(op);
		}
		
		public void SetPrevious(WeaponModel weapon)
		{
			if(ModelManager.Instance.InventoryStorage != null)
			{
				// The same level rule as for actors, applied to the weapon.
				if(this.Level < weapon.Level)
				{
					weapon.WeaponLevelChanged = true;
				}
				else
				{
					weapon.WeaponLevelChanged = false;
				}
				
				weapon.PrevWeaponModel = this;
			}
		}
	}
}
