/*
 * Applies a SlotModel to the character under this object. It flattens actor and weapon data into
 * four path-keyed tables, then passes this object to the bone system and to every child
 * ObjectAnimation and ActionBase. It also sets the ObjectActor's HP and one-kill bonus and resets
 * it. A model given while the object is inactive is stored and marked pending, so a later call
 * with the same model applies it.
 */
using UnityEngine;
using System.Collections.Generic;
using Telreto.FxR;

namespace Telreto.FxR
{
	public class SlotToActor : MonoBehaviour
	{
		SlotModel slotModelToUse;
		public SlotModel SlotModelToUse {
			get { return slotModelToUse; }
		}

		/// <summary>
		/// This flag is set when a model arrives while the object is inactive. It makes the next
		/// ApplyModelInfo run in full, even for the same model.
		/// </summary>
		bool shouldChangedButNotApplied;

		/// <summary>
		/// These tables are keyed by paths such as Actor/Speed or Weapon/SkinNameList. They are
		/// rebuilt for every applied model.
		/// </summary>
		readonly Dictionary<string,Dictionary<string,string>> dictionaryDictionary = new Dictionary<string, Dictionary<string, string>>();
		readonly Dictionary<string,List<string>> dictionaryList = new Dictionary<string, List<string>>();
		readonly Dictionary<string,string> stringDictionary = new Dictionary<string, string>();
		readonly Dictionary<string,float> floatDictionary = new Dictionary<string,float>();

		public void ApplyModelInfo (SlotModel slotModelToUse)
		{
			// The method returns early only for a non-null model that is already applied. A null
			// model reaching SetDictionary clears every table and stops there.
			if(slotModelToUse != null && this.slotModelToUse == slotModelToUse && shouldChangedButNotApplied == false)
			{
				return;
			}
			this.slotModelToUse = slotModelToUse;
			
			shouldChangedButNotApplied = false;
			
			if(!gameObject.activeInHierarchy)
			{
				shouldChangedButNotApplied = true;
				return;
			}
			
			// The tables are filled before the child components receive this object, so they
			// already hold the new model's data.
			SetDictionary (slotModelToUse);
			if (slotModelToUse == null)
			{
				return;
			}
			
			ObjectBoneSystem boneSystem = GetComponentInChildren<ObjectBoneSystem>();
			if(boneSystem!=null)
			{
				boneSystem.LoadResources(this);
			}
			
			var actions = GetComponentsInChildren<ObjectAnimation>();
			foreach (ObjectAnimation action in actions) 
			{
				if (action != null) 
				{
					action.LoadResource (this);	
				}
			}
			
			var actionTmps = GetComponentsInChildren<ActionBase>();
			foreach (ActionBase action in actionTmps) 
			{
				if (action != null) 
				{
					action.LoadSettings (this);
				}
			}
			
			
			ObjectActor actors = GetComponentInChildren<ObjectActor> ();
			if(actors!=null && slotModelToUse.ActorModel!=null)
			{
				// MaxHP and OriginalMaxHP both take the model's Life, and Reset then sets current
				// HP to that value.
				actors.OriginalMaxHP = actors.MaxHP = slotModelToUse.ActorModel.Life;
				// Ranks S, A, B and C give bonuses of 2.8, 2.4, 2 and 1.5. Any other rank leaves
				// the previous OnekillBonus unchanged.
				switch(slotModelToUse.ActorModel.Rank)
				{
					case "S":
						actors.OnekillBonus = 2.8f;
						break;
					case "A":
						actors.OnekillBonus = 2.4f;
						break;
					case "B":
						actors.OnekillBonus = 2f;
						break;
					case "C":
						actors.OnekillBonus = 1.5f;
						break;
					default:
						break;
				}
				
				actors.Reset ();
			}
		}
		
		void SetDictionary (SlotModel slotModelToUse)
		{
			// Clearing first keeps entries from an earlier model out, and it lets the Add calls
			// below run without duplicate keys.
			dictionaryList.Clear ();
			dictionaryDictionary.Clear ();
			stringDictionary.Clear ();
			floatDictionary.Clear ();
			if (slotModelToUse == null) {
				return;
			}
			if (slotModelToUse.ActorModel != null) {
			
			#region ActorModel
			stringDictionary.Add ("Actor/SkinName", slotModelToUse.ActorModel.skinName);
			stringDictionary.Add ("Actor/Pivot", slotModelToUse.ActorModel.pivot);
			stringDictionary.Add ("Actor/HitParticle", slotModelToUse.ActorModel.hitParticle);
			// Only rank S actors get an aura entry. For other ranks, GetDictionaryString returns
			// null for that path.
			if(slotModelToUse.ActorModel.Rank == "S")
			{
				stringDictionary.Add("Actor/AuraEffectName","Hero_S");
			}
			
			stringDictionary.Add ("Actor/AttackSoundName", slotModelToUse.ActorModel.attackSoundName);
			stringDictionary.Add ("Actor/BerserkSoundName", slotModelToUse.ActorModel.berserkSoundName);
			stringDictionary.Add ("Actor/QuoteSoundName", slotModelToUse.ActorModel.quoteSoundName);
			stringDictionary.Add ("Actor/JumpSoundName", slotModelToUse.ActorModel.jumpSoundName);
			stringDictionary.Add ("Actor/DieSoundName", slotModelToUse.ActorModel.dieSoundName);

			floatDictionary.Add ("Actor/Speed", slotModelToUse.ActorModel.Speed);
			floatDictionary.Add ("Actor/Attack", slotModelToUse.ActorModel.Attack);
			floatDictionary.Add ("Actor/Life", slotModelToUse.ActorModel.Life);

			List<string> optionList = new List<string> ();
			foreach (string option in slotModelToUse.ActorModel.OptionList) {
				optionList.Add (option);
			}
			dictionaryList.Add ("Actor/OptionList", optionList);
			#endregion
			}
			
			
			#region WeaponModel
			Dictionary<string,string> skinName = new Dictionary<string, string> ();
			// Without a weapon, or without an actor to hold one, the left hand keeps the actor's
			// skin and the right hand is given empty skin names. No weapon strings or floats are
			// added, and the left-hand names are null when there is no actor model.
			if (slotModelToUse.WeaponModel == null || slotModelToUse.ActorModel == null) 
			{
				skinName.Add ("handL_in", slotModelToUse.ActorModel != null ? slotModelToUse.ActorModel.handL_in : null);
				skinName.Add ("handL_out", slotModelToUse.ActorModel != null ? slotModelToUse.ActorModel.handL_out : null);
				skinName.Add ("handR_in", string.Empty);
				skinName.Add ("handR_out", string.Empty);
				dictionaryDictionary.Add ("Weapon/SkinNameList", skinName);
			} 
			else 
			{
				// For one-handed, wand, spear and staff weapons, or a right-hand skin named
				// Blunt_1, the left hand keeps the actor's skins. Any other weapon supplies its
				// own left-hand skins.
				if (slotModelToUse.WeaponModel.type == WeaponType.Onehanded || slotModelToUse.WeaponModel.type == WeaponType.Wand || slotModelToUse.WeaponModel.type == WeaponType.Spear || slotModelToUse.WeaponModel.type == WeaponType.Staff||slotModelToUse.WeaponModel.handR_in.Equals("Blunt_1")) 
				{
					skinName.Add ("handL_in", slotModelToUse.ActorModel.handL_in);
					skinName.Add ("handL_out", slotModelToUse.ActorModel.handL_out);
				} 
				else 
				{
					skinName.Add ("handL_in", slotModelToUse.WeaponModel.handL_in);
					skinName.Add ("handL_out", slotModelToUse.WeaponModel.handL_out);
				}
				skinName.Add ("handR_in", slotModelToUse.WeaponModel.handR_in);
				skinName.Add ("handR_out", slotModelToUse.WeaponModel.handR_out);
				dictionaryDictionary.Add ("Weapon/SkinNameList", skinName);
				
				stringDictionary.Add ("Weapon/RunAniName", slotModelToUse.WeaponModel.runAniName);
				stringDictionary.Add ("Weapon/IdleAniName", slotModelToUse.WeaponModel.idleAniName);
				stringDictionary.Add ("Weapon/AttackAniName", slotModelToUse.WeaponModel.attackAniName);
				
				stringDictionary.Add ("Weapon/PrefabName", slotModelToUse.WeaponModel.prefabName);
				stringDictionary.Add ("Weapon/AttackEffectName", slotModelToUse.WeaponModel.attackEffectName);
				stringDictionary.Add ("Weapon/AttackSoundName", slotModelToUse.WeaponModel.attackSoundName);
				
				floatDictionary.Add ("Weapon/Range", slotModelToUse.WeaponModel.Range);
				floatDictionary.Add ("Weapon/Critical", slotModelToUse.WeaponModel.Critical);
				floatDictionary.Add ("Weapon/Cooltime", slotModelToUse.WeaponModel.Cooltime);
				
				if(slotModelToUse.WeaponModel.type == WeaponType.Crossbow)
				{
					// Crossbows get a DoubleSpeed entry of 1. For other weapons,
					// GetDictionaryFloat returns 0 for this path.
					floatDictionary.Add("Weapon/DoubleSpeed",1f);
				}
				
				List<string> optionList = new List<string> ();
				// Weapon options come from the slot's ActiveOptionList, not from the weapon model.
				foreach (string option in slotModelToUse.ActiveOptionList) {
					optionList.Add (option);
				}
				dictionaryList.Add ("Weapon/OptionList", optionList);
				
				// This value sums the weapon, actor and slot bonus attack: for example, 10, 5 and
				// 3 give 18.
				floatDictionary.Add ("Actor+Weapon/Attack", slotModelToUse.WeaponModel.Attack + slotModelToUse.ActorModel.Attack + slotModelToUse.BonusAttack);
				
			}
			#endregion
		}
		
		/// <summary>
		/// Each getter returns null, or 0f for floats, when the path is absent, so a stored 0 and a
		/// missing float path read the same.
		/// </summary>
		public List<string> GetDictionaryList (string path)
		{
			if (dictionaryList.ContainsKey (path)) {
				return dictionaryList [path];
			}
			return null;
		}
		
		public string GetDictionaryString (string path)
		{
			if (stringDictionary.ContainsKey (path)) {
				return stringDictionary [path];
			}
			return null;
		}
		
		public float GetDictionaryFloat (string path)
		{
			if (floatDictionary.ContainsKey (path)) {
				return floatDictionary [path];
			}
			return 0f;
		}
		
		public Dictionary<string,string> GetDictionaryDictionary (string path)
		{
			if (dictionaryDictionary.ContainsKey (path)) {
				return dictionaryDictionary [path];
			}
			return null;
		}
	}
}
