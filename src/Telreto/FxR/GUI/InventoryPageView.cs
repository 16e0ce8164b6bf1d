/*
 * Drives an inventory screen built from three serialized sub-panels: a team strip of slot
 * portraits, a detail panel for the hero and weapon in one slot, and a list header with menu
 * labels and a count. Init fills the fixed texts of all three. setSlotData then shows, part by
 * part, either the slot's current contents or a candidate selection, and compares the candidate
 * against the slot to colour each stat and show arrows. SetModelview puts a 3D hero on the shared
 * ActorWeaponPanel, hiding the previous one before each request and again when the page is
 * destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ModelUtil = Telreto.FxR.ModelUtil;


namespace Telreto.FxR.GUI
{
	public class InventoryPageView : ViewBase
	{
		/// <summary>
		/// Direction of a stat change between the slot's current value and the candidate's. UP
		/// means an improvement colour and DOWN a worse one, whichever way the raw number moved.
		/// </summary>
		private enum ArrowType
		{
			UP,
			DOWN
		}



		#region Sub Class
		// 팀 프리뷰
		[Serializable]
		private class TeamView
		{
			/// <summary>
			/// Indexed by slot position in setTeam, so it needs at least as many entries as the
			/// storage has slots.
			/// </summary>
			[SerializeField] private List<UITexture> teamFaceTextureList;

			[SerializeField] private UILabel2 title;
			[SerializeField] private UILabel2 AutoTeamLabel;
			/// <summary>
			/// One highlight object per slot; setFocus turns on exactly one of them.
			/// </summary>
			[SerializeField] private List<GameObject> focusObj;

			public void setTeamView()
			{
				title.text = TextManager.Instance["Main.StableLabels.TeamInformation"];
				AutoTeamLabel.text = TextManager.Instance["Inventory.AutoTeam"];
				setTeam();
			}

			/// <summary>
			/// Loads a thumbnail for each occupied slot from the actor's skin name. A slot with no
			/// actor leaves its texture unchanged.
			/// </summary>
			public void setTeam()
			{
				List<SlotModel> teamModelList = ModelManager.Instance.InventoryStorage.SlotList;

				if (teamModelList != null)
				{
					for (int i = 0; i < teamModelList.Count; i++)
					{
						SlotModel _slot = teamModelList[i];

						if (_slot.ActorModel != null)
						{
							teamFaceTextureList[i].mainTexture = ResourceManager.Instance.LoadThumbResource(_slot.ActorModel.skinName);
						}
					}
				}
			}

			/// <summary>
			/// Clears every highlight and then lights the one for _slot, which must be a valid
			/// index into focusObj or the indexer throws.
			/// </summary>
			public void setFocus(int _slot)
			{
				foreach (GameObject _object in focusObj)
				{
					_object.SetActive(false);
				}

				focusObj[_slot].SetActive(true);
			}

		}

		// 영웅 속성
		[Serializable]
		private class ActorView
		{
			[SerializeField] private UILabel2 title;
			[SerializeField] private UILabel2 equipWeaponLabel;
			[SerializeField] private UILabel2 attackLabel;
			[SerializeField] private UILabel2 attackValue_actor_Label;
			[SerializeField] private UILabel2 attackValue_weapon_Label;
			[SerializeField] private UILabel2 attackValue_Total_Label;
			[SerializeField] private UILabel2 attackValue_Equip_Label;
			[SerializeField] private UILabel2 speedLabel;
			[SerializeField] private UILabel2 speedValue_actor_Label;
			[SerializeField] private UILabel2 speedValue_weapon_Label;
			[SerializeField] private UILabel2 speedValue_Total_Label;
			[SerializeField] private UILabel2 actorSkillLabel;
			[SerializeField] private List<UISprite> actorSkill_Sprite;
			[SerializeField] private List<UILabel2> actorSkill_Name;
			[SerializeField] private UILabel2 weaponSkillLabel;
			[SerializeField] private List<UISprite> weaponSkill_Sprite;
			[SerializeField] private List<UILabel2> weaponSkill_Name;
			[SerializeField] private UILabel2 actorNameLabel;
			[SerializeField] private UILabel2 weaponNameLabel;
			[SerializeField] private UISprite actorRank;
			[SerializeField] private UISprite weaponRank;
			/// <summary>
			/// setValue reads index 0 for an improvement, 1 for a drop and 2 for no change.
			/// </summary>
			[SerializeField] private List<Color> upDownColor;
			[SerializeField] private UISprite attackArrow;
			[SerializeField] private UISprite speedArrow;
			/// <summary>
			/// Indexed by ModelUtil.ToIntRank of the hero or weapon rank, so it needs an entry for
			/// each rank value that method returns.
			/// </summary>
			[SerializeField] private List<Color> RankColor;
			/// <summary>
			/// Slot number markers, toggled with the same single-selection rule as the team
			/// highlights.
			/// </summary>
			[SerializeField] private List<UITexture> slotNumTexture;
			[SerializeField] private UILabel2 noMainWeaponLabel;
			/// <summary>
			/// Index 0 colours the equipped-type label when the weapon matches the hero's preferred
			/// type, and index 1 colours it when it does not.
			/// </summary>
			[SerializeField] private List<Color> EquipWeaponColor;

			/// <summary>
			/// Same rule as TeamView.setFocus; setSlotFocus drives both with the same index.
			/// </summary>
			public void setFocus(int _slot)
			{
				foreach (UITexture _object in slotNumTexture)
				{
					_object.enabled = false;
				}

				slotNumTexture[_slot].enabled = true;
			}

			/// <summary>
			/// Sets the fixed headings and hides the not-main-weapon warning until setValue finds a
			/// mismatch.
			/// </summary>
			public void setActorView()
			{
				attackLabel.text = TextManager.Instance["Inventory.AttackLabel"];
				speedLabel.text = TextManager.Instance["Inventory.SpeedLabel"];
				actorSkillLabel.text = TextManager.Instance["Inventory.CharacterSkill"];
				weaponSkillLabel.text = TextManager.Instance["Inventory.WeaponSkill"];
				noMainWeaponLabel.text = TextManager.Instance["Inventory.NotMainWeapon"];
				noMainWeaponLabel.enabled = false;
			}

			/// <summary>
			/// A null hero (an empty slot) shows no name, title, rank or options.
			/// </summary>
			public void setActor(ActorModel _actor)
			{
				// Options from the previous hero are hidden first, so a hero with fewer options
				// leaves no stale icons behind.
				foreach (UISprite _sprite in actorSkill_Sprite)
				{
					_sprite.enabled = false;
				}

				foreach (UILabel2 _label in actorSkill_Name)
				{
					_label.enabled = false;
				}

				if (_actor == null)
				{
					actorNameLabel.text = string.Empty;
					title.text = string.Empty;
					actorRank.spriteName = string.Empty;
					return;
				}

				if (_actor != null)
				{
					if (_actor.ReinforceVal != 0)
					{
						// Example: level 12 with reinforcement 3 reads Lv.12, then the localized
						// name, then +3. A reinforcement of 0 drops the suffix.
						actorNameLabel.text = string.Format("Lv.{0}{1}+{2}", _actor.Level, TextManager.Instance["Hero." + _actor.Id + ".Name"], _actor.ReinforceVal);
					}
					else
					{
						actorNameLabel.text = string.Format("Lv.{0}{1}", _actor.Level, TextManager.Instance["Hero." + _actor.Id + ".Name"]);
					}
				}

				// The title puts the hero's preferred weapon type into the localized format.
				title.text = string.Format(TextManager.Instance["Inventory.MainWeapon"], EnumToText.WeaponTypeToString(_actor.prefer));

				// The rank string is lowercased into a sprite name, so rank "S" selects
				// common_rank_s.
				actorRank.spriteName = "common_rank_" + _actor.Rank.ToLower();
				actorNameLabel.color = RankColor[ModelUtil.ToIntRank(_actor.Rank)];

				if (_actor.OptionList.Count > 0)
				{
					// Each option fills the widget of the same index, so actorSkill_Sprite and
					// actorSkill_Name need at least as many entries as the longest option list.
					for (int i = 0; i < _actor.OptionList.Count; i++)
					{

						actorSkill_Sprite[i].enabled = true;
						actorSkill_Sprite[i].spriteName = "pop_gotcha_icon_option_" + _actor.OptionList[i].ToLower();
						actorSkill_Name[i].enabled = true;
						actorSkill_Name[i].text = TextManager.Instance["Option." + _actor.OptionList[i]];
					}
				}
			}

			/// <summary>
			/// A null weapon (none in the slot) shows no name, type, rank or options.
			/// </summary>
			public void setWeapon(WeaponModel _weapon)
			{
				// Mirrors setActor for the weapon side: the previous option widgets are hidden
				// before the new ones are shown.
				foreach (UISprite _sprite in weaponSkill_Sprite)
				{
					_sprite.enabled = false;
				}

				foreach (UILabel2 _label in weaponSkill_Name)
				{
					_label.enabled = false;
				}

				if (_weapon == null)
				{
					weaponNameLabel.text = string.Empty;
					equipWeaponLabel.text = string.Empty;
					weaponRank.spriteName = string.Empty;
					return;
				}

				if (_weapon != null)
				{
					if (_weapon.ReinforceVal != 0)
					{
						weaponNameLabel.text = string.Format("Lv.{0}{1}+{2}", _weapon.Level, TextManager.Instance["Weapon." + _weapon.Id + ".Name"], _weapon.ReinforceVal);
					}
					else
					{
						weaponNameLabel.text = string.Format("Lv.{0}{1}", _weapon.Level, TextManager.Instance["Weapon." + _weapon.Id + ".Name"]);
					}
				}

				// Shows the weapon's own type; setValue later colours this label by whether it
				// matches the hero's preference.
				equipWeaponLabel.text = string.Format(TextManager.Instance["Inventory.EquippedType"], EnumToText.WeaponTypeToString(_weapon.type));

				weaponRank.spriteName = "common_rank_" + _weapon.Rank.ToLower();
				weaponNameLabel.color = RankColor[ModelUtil.ToIntRank(_weapon.Rank)];

				if (_weapon.OptionList.Count > 0)
				{
					for (int i = 0; i < _weapon.OptionList.Count; i++)
					{

						weaponSkill_Sprite[i].enabled = true;
						weaponSkill_Sprite[i].spriteName = "pop_gotcha_icon_option_" + _weapon.OptionList[i].ToLower();
						weaponSkill_Name[i].enabled = true;
						weaponSkill_Name[i].text = TextManager.Instance["Option." + _weapon.OptionList[i]];
					}
				}

				// Hides the warning again; setValue, which setSlotData calls after this, decides
				// whether to show it.
				noMainWeaponLabel.enabled = false;

			}

			/// <summary>
			/// Snapshot of the slot's current stats, taken before candidate values overwrite the
			/// locals, so each comparison is old against new.
			/// </summary>
			private class ValueData
			{
				public float attack_act_Value = 0.0f;
				public float attack_wep_Value = 0.0f;
				public float attack_total_Value = 0.0f;
				public float speed_total_Value = 0.0f;
				public float speed_act_Value = 1.0f;
				public float speed_wep_Value = 1.0f;
			}
			/// <summary>
			/// Computes the displayed attack and speed for the slot. When a candidate is given, it
			/// recomputes them with the candidate's hero and/or weapon in place of the slot's and
			/// marks each changed figure. Attack total is hero attack plus weapon attack, raised
			/// 50% when the weapon type equals the hero's preferred type and 75% when the weapon Id
			/// also equals the hero's best. Speed total is the weapon cooldown divided by hero
			/// speed as a fraction of 100.
			/// </summary>
			public void setValue(SlotModel _BaseModel, SlotModel _selectModel)
			{
				float _attack = 0f;
				float _attack_weapon = 0f;
				float _attack_total = 0f;
				// Speeds start at 1 so an empty slot still yields a finite total: with neither
				// hero nor weapon it is 1 / (1 / 100) = 100.
				float _speed = 1f;
				float _speed_weapon = 1f;
				float _speed_total = 0f;

				bool attack_act_ArrowCheck = false;
				bool attack_wep_ArrowCheck = false;
				bool speed_act_ArrowCheck = false;
				bool speed_wep_ArrowCheck = false;

				bool attack_total_ArrowCheck = false;
				bool speed_total_ArrowCheck = false;


				ArrowType attack_act_ArrowValue = ArrowType.UP;
				ArrowType attack_wep_ArrowValue = ArrowType.UP;
				ArrowType speed_act_ArrowValue = ArrowType.UP;
				ArrowType speed_wep_ArrowValue = ArrowType.UP;

				ArrowType attack_total_ArrowValue = ArrowType.UP;
				ArrowType speed_total_ArrowValue = ArrowType.UP;


				WeaponType _equipType = WeaponType.None;
				string _best = string.Empty;
				bool _equipFlag = false;
				bool _weponSkillFlag = false;

				ValueData _BaseData = new ValueData();

				// 같은 슬롯에 존재하는 영웅, 무기 데이터를 바탕으로 수치를 계산

				if (_BaseModel.ActorModel != null)
				{
					_attack = _BaseModel.ActorModel.Attack;
					_speed = _BaseModel.ActorModel.Speed;
					_equipType = _BaseModel.ActorModel.prefer;
					_best = _BaseModel.ActorModel.best;
				}

				if (_BaseModel.WeaponModel != null)
				{
					_attack_weapon = _BaseModel.WeaponModel.Attack;
					_speed_weapon = _BaseModel.WeaponModel.Cooltime;
				}

				// Example: hero attack 40 and weapon attack 60 give 100. A cooldown of 2.0 with
				// hero speed 125 gives 2.0 / 1.25 = 1.6.
				_attack_total = _attack + _attack_weapon;
				_speed_total = _speed_weapon / (_speed / 100.0f);

				// The bonus applies only when a weapon is present and its type equals the hero's
				// preferred type. Continuing the example, 100 becomes 150, or 175 when the weapon
				// Id matches the hero's best.
				if (_BaseModel.WeaponModel != null && _equipType == _BaseModel.WeaponModel.type)
				{
					_equipFlag = true;

					if (_best.Equals(_BaseModel.WeaponModel.Id))
					{
						_weponSkillFlag = true;
						_attack_total += (_attack_total * 0.75f);

					}
					else
					{
						_attack_total += (_attack_total * 0.5f);
					}
				}

				_BaseData.attack_act_Value = _attack;
				_BaseData.attack_wep_Value = _attack_weapon;
				_BaseData.attack_total_Value = _attack_total;
				_BaseData.speed_act_Value = _speed;
				_BaseData.speed_wep_Value = _speed_weapon;
				_BaseData.speed_total_Value = _speed_total;

				// 변경 대상이 존재할 경우 값들을 비교하여 색상을 결정하도록 대상 값들을 수행

				if (_selectModel != null)
				{
					// A candidate hero replaces attack, speed, preferred type and best weapon.
					// Without one, the slot's hero values stay in the locals and the hero arrows
					// stay off.
					if (_selectModel.ActorModel != null)
					{
						_equipType = WeaponType.None;
						_best = string.Empty;

						_attack = _selectModel.ActorModel.Attack;
						_speed = _selectModel.ActorModel.Speed;
						_equipType = _selectModel.ActorModel.prefer;
						_best = _selectModel.ActorModel.best;

						attack_act_ArrowCheck = true;

						// Higher candidate attack counts as an improvement. Equal values clear the
						// check, so the label keeps the neutral colour.
						if (_BaseData.attack_act_Value < _attack)
						{
							attack_act_ArrowValue = ArrowType.UP;
						}
						else if (_BaseData.attack_act_Value > _attack)
						{
							attack_act_ArrowValue = ArrowType.DOWN;
						}
						else
						{
							attack_act_ArrowCheck = false;
						}

						speed_act_ArrowCheck = true;

						// For hero speed, a higher value counts as better.
						if (_BaseData.speed_act_Value < _speed)
						{
							speed_act_ArrowValue = ArrowType.UP;
						}
						else if (_BaseData.speed_act_Value > _speed)
						{
							speed_act_ArrowValue = ArrowType.DOWN;
						}
						else
						{
							speed_act_ArrowCheck = false;
						}
					}

					if (_selectModel.WeaponModel != null)
					{
						_attack_weapon = _selectModel.WeaponModel == null ? 10 : _selectModel.WeaponModel.Attack;
						_speed_weapon = _selectModel.WeaponModel.Cooltime;

						attack_wep_ArrowCheck = true;

						if (_BaseData.attack_wep_Value < _attack_weapon)
						{
							attack_wep_ArrowValue = ArrowType.UP;
						}
						else if (_BaseData.attack_wep_Value > _attack_weapon)
						{
							attack_wep_ArrowValue = ArrowType.DOWN;
						}
						else
						{
							attack_wep_ArrowCheck = false;
						}

						speed_wep_ArrowCheck = true;

						// For the weapon cooldown the comparison is reversed: a smaller candidate
						// value is marked UP.
						if (_BaseData.speed_wep_Value > _speed_weapon)
						{
							speed_wep_ArrowValue = ArrowType.UP;
						}
						else if (_BaseData.speed_wep_Value < _speed_weapon)
						{
							speed_wep_ArrowValue = ArrowType.DOWN;
						}
						else
						{
							speed_wep_ArrowCheck = false;
						}
					}

					// Totals are recomputed from whatever mix of candidate and slot values is now
					// in the locals, for example a candidate weapon with the slot's hero.
					if (_selectModel.ActorModel != null || _selectModel.WeaponModel != null)
					{
						_attack_total = _attack + _attack_weapon;
						_speed_total = _speed_weapon / (_speed / 100.0f);

						// Without a candidate weapon, the bonus and the equip flags come from the
						// slot's current weapon.
						WeaponModel _weapon = _selectModel.WeaponModel != null ? _selectModel.WeaponModel : _BaseModel.WeaponModel;
						if (_weapon != null)
						{
							// The flags from the slot computation are reset so that a candidate
							// which breaks the type match also drops the bonus label.
							_equipFlag = false;
							_weponSkillFlag = false;

							if (_equipType == _weapon.type)
							{
								_equipFlag = true;

								if (_best.Equals(_weapon.Id))
								{
									_weponSkillFlag = true;
									_attack_total += (_attack_total * 0.75f);
								}
								else
								{
									_attack_total += (_attack_total * 0.5f);
								}

							}
						}

						attack_total_ArrowCheck = true;

						if (_BaseData.attack_total_Value < _attack_total)
						{
							attack_total_ArrowValue = ArrowType.UP;
						}
						else if (_BaseData.attack_total_Value > _attack_total)
						{
							attack_total_ArrowValue = ArrowType.DOWN;
						}
						else
						{
							attack_total_ArrowCheck = false;
						}

						speed_total_ArrowCheck = true;

						// A lower total is better, as with the cooldown. A slot total of 1.6
						// against a candidate total of 2.0 is marked DOWN.
						if (_BaseData.speed_total_Value > _speed_total)
						{
							speed_total_ArrowValue = ArrowType.UP;
						}
						else if (_BaseData.speed_total_Value < _speed_total)
						{
							speed_total_ArrowValue = ArrowType.DOWN;
						}
						else
						{
							speed_total_ArrowCheck = false;
						}
					}
				}

				// 색상 적용
				int showValue = 0;
				// Attack values are truncated, not rounded, so 174.9 shows as 174.
				showValue = (int)_attack;
				attackValue_actor_Label.text = showValue.ToString();
				showValue = (int)_attack_weapon;
				attackValue_weapon_Label.text = showValue.ToString();
				showValue = (int)_attack_total;
				attackValue_Total_Label.text = showValue.ToString();
				// Hero speed shows as a whole percent, so 125 becomes 125%. The other two figures
				// keep up to two decimals, so 1.6 shows as 1.6 and 2.0 shows as 2.
				speedValue_actor_Label.text = string.Format("{0:###}%", _speed);
				speedValue_weapon_Label.text = string.Format("{0:0.##}", _speed_weapon);
				speedValue_Total_Label.text = string.Format("{0:0.##}", _speed_total);

				// Both arrows are hidden first and reappear only for totals that changed.
				attackArrow.enabled = false;
				speedArrow.enabled = false;

				if (attack_act_ArrowCheck)
				{
					if (attack_act_ArrowValue == ArrowType.UP)
					{
						attackValue_actor_Label.color = upDownColor[0];
					}
					else
					{
						attackValue_actor_Label.color = upDownColor[1];
					}
				}
				else
				{
					attackValue_actor_Label.color = upDownColor[2];
				}

				if (attack_wep_ArrowCheck)
				{
					if (attack_wep_ArrowValue == ArrowType.UP)
					{
						attackValue_weapon_Label.color = upDownColor[0];
					}
					else
					{
						attackValue_weapon_Label.color = upDownColor[1];
					}
				}
				else
				{
					attackValue_weapon_Label.color = upDownColor[2];
				}

				if (attack_total_ArrowCheck)
				{
					attackArrow.enabled = true;

					if (attack_total_ArrowValue == ArrowType.UP)
					{
						attackValue_Total_Label.color = upDownColor[0];
						attackArrow.spriteName = "icon_good";
					}
					else
					{
						attackValue_Total_Label.color = upDownColor[1];
						attackArrow.spriteName = "icon_bad";
					}
				}
				else
				{
					attackValue_Total_Label.color = upDownColor[2];
				}

				if (speed_act_ArrowCheck)
				{
					if (speed_act_ArrowValue == ArrowType.UP)
					{
						speedValue_actor_Label.color = upDownColor[0];
					}
					else
					{
						speedValue_actor_Label.color = upDownColor[1];
					}
				}
				else
				{
					speedValue_actor_Label.color = upDownColor[2];
				}

				if (speed_wep_ArrowCheck)
				{
					if (speed_wep_ArrowValue == ArrowType.UP)
					{
						speedValue_weapon_Label.color = upDownColor[0];
					}
					else
					{
						speedValue_weapon_Label.color = upDownColor[1];
					}
				}
				else
				{
					speedValue_weapon_Label.color = upDownColor[2];
				}

				if (speed_total_ArrowCheck)
				{
					speedArrow.enabled = true;

					if (speed_total_ArrowValue == ArrowType.UP)
					{
						speedValue_Total_Label.color = upDownColor[0];
						speedArrow.spriteName = "icon_good";
					}
					else
					{
						speedValue_Total_Label.color = upDownColor[1];
						speedArrow.spriteName = "icon_bad";
					}
				}
				else
				{
					speedValue_Total_Label.color = upDownColor[2];
				}

				// On a type match the equipped-type label takes the match colour, the bonus label
				// names the 75% or 50% case, and option effects are switched off.
				if (_equipFlag)
				{
					equipWeaponLabel.color = EquipWeaponColor[0];
					noMainWeaponLabel.enabled = false;

					// The loop counts by the sprite list but reads the name list, so
					// weaponSkill_Name needs at least as many entries as weaponSkill_Sprite.
					for (int i = 0; i < weaponSkill_Sprite.Count; i++)
					{
						LabelEffector labelEffect = weaponSkill_Name[i].GetComponent<LabelEffector>();

						if (labelEffect != null)
						{
							labelEffect.EnableEffect(false);
						}
					}

					if (_weponSkillFlag)
					{
						attackValue_Equip_Label.text = TextManager.Instance["Inventory.UniqueWeaponBonusLabel"];
					}
					else
					{
						attackValue_Equip_Label.text = TextManager.Instance["Inventory.MainWeaponBonusLabel"];
					}


				}
				else
				{
					// On a mismatch no bonus text is shown. The option labels of the displayed
					// weapon get their effect turned on: the candidate's weapon if there is one,
					// otherwise the slot's.
					equipWeaponLabel.color = EquipWeaponColor[1];
					attackValue_Equip_Label.text = string.Empty;

					for (int i = 0; i < weaponSkill_Sprite.Count; i++)
					{
						LabelEffector labelEffect = weaponSkill_Name[i].GetComponent<LabelEffector>();

						if (labelEffect != null)
						{
							labelEffect.EnableEffect(false);
						}
					}

					if (_selectModel != null)
					{
						if (_selectModel.WeaponModel != null)
						{
							if (_selectModel.WeaponModel.OptionList.Count > 0)
							{
								// The warning is shown only when the mismatched candidate weapon
								// carries options.
								noMainWeaponLabel.enabled = true;

								for (int i = 0; i < _selectModel.WeaponModel.OptionList.Count; i++)
								{
									LabelEffector labelEffect = weaponSkill_Name[i].GetComponent<LabelEffector>();

									if (labelEffect != null)
									{
										labelEffect.EnableEffect(true);
									}
								}

							}
							else
							{
								noMainWeaponLabel.enabled = false;
							}
						}
					}
					else
					{
						if (_BaseModel.WeaponModel != null && _BaseModel.WeaponModel.OptionList.Count > 0)
						{
							for (int i = 0; i < _BaseModel.WeaponModel.OptionList.Count; i++)
							{
								LabelEffector labelEffect = weaponSkill_Name[i].GetComponent<LabelEffector>();

								if (labelEffect != null)
								{
									labelEffect.EnableEffect(true);
								}
							}
						}

					}
				}
			}

		}

		// 더보기
		[Serializable]
		private class ListView
		{
			[SerializeField]      private UILabel2 tab_A_Label;
			[SerializeField]      private UILabel2 tab_B_Label;
			[SerializeField]      private UILabel2 list_Amount;
			[SerializeField]      private UILabel2 menu_Skill;
			[SerializeField]      private UILabel2 menu_Train;
			[SerializeField]      private UILabel2 menu_Sell;
			[SerializeField]      private UILabel2 menu_Equip;


			public void setListView()
			{
				tab_A_Label.text = TextManager.Instance["Inventory.ActorTitle"];
				tab_B_Label.text = TextManager.Instance["Inventory.WeaponTitle"];
				menu_Skill.text = TextManager.Instance["Inventory.SkillReset"];
				menu_Train.text = TextManager.Instance["Inventory.TeamTraining"];
				menu_Sell.text = TextManager.Instance["Inventory.SellButtonLabel"];
				menu_Equip.text = TextManager.Instance["Inventory.EquipButtonLabel"];
			}

			public void SetCountMax(int maxSize, int nowSize)
			{
				list_Amount.text = string.Format("{0}/{1}", nowSize, maxSize);
			}



		}
		#endregion

		[SerializeField]      private TeamView teamView;
		[SerializeField]      private ActorView actorView;
		[SerializeField]      private ListView listView;

		// 영웅 모델에 대한 Position 값
		[SerializeField]
		private Vector3 ModelPosition;

		/// <summary>
		/// Hero model currently shown on the shared ActorWeaponPanel. It is kept so the next
		/// SetModelview or OnDestroy can hide it.
		/// </summary>
		private SlotToActor ViewModel;

		/// <summary>
		/// Sets only static texts; slot contents arrive later through setSlotData and setSlotFocus.
		/// </summary>
		public override void Init()
		{
			teamView.setTeamView();
			actorView.setActorView();
			listView.setListView();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			//나가기전 팝업 해제
			if (GUIController.Instance != null && GUIController.Instance.ActorWeaponPanel != null && ViewModel != null)
			{
				GUIController.Instance.ActorWeaponPanel.HideHeroForOnDestroy(ViewModel);
			}
		}

		/// <summary>
		/// Moves the highlight in both the team strip and the detail panel to the same slot index.
		/// </summary>
		public void setSlotFocus(int _slotNum)
		{
			teamView.setFocus(_slotNum);
			actorView.setFocus(_slotNum);
		}


		/// <summary>
		/// For each part, the candidate's hero or weapon is shown when present, and the slot's
		/// otherwise. setValue runs after setActor and setWeapon because it colours labels and
		/// toggles the warning and option effects that those two reset.
		/// </summary>
		public void setSlotData(SlotModel _BaseModel, SlotModel _selectModel)
		{

			if (_selectModel != null)
			{
				if (_selectModel.ActorModel != null)
				{
					actorView.setActor(_selectModel.ActorModel);
				}
				else
				{
					actorView.setActor(_BaseModel.ActorModel);
				}

				if (_selectModel.WeaponModel != null)
				{
					actorView.setWeapon(_selectModel.WeaponModel);
				}
				else
				{
					actorView.setWeapon(_BaseModel.WeaponModel);
				}

			}
			else
			{
				actorView.setActor(_BaseModel.ActorModel);
				actorView.setWeapon(_BaseModel.WeaponModel);
			}

			actorView.setValue(_BaseModel, _selectModel);
		}



		// 모델보기
		public void SetModelview(SlotModel selectBaseModel, SlotModel selectModel)
		{

			// The previous model is hidden before any early return, so a candidate without a hero
			// leaves no model on screen.
			if (ViewModel != null)
			{
				GUIController.Instance.ActorWeaponPanel.HideHero(ViewModel);
			}

			// A selection with no hero shows no model. A null selection shows none either, because
			// only a non-null one reaches ShowHero.
			if (selectModel != null && selectModel.ActorModel == null)
			{
				return;
			}

			if (selectModel != null)
			{
				// Depth is the sum of the integer parts of the model's z and the parent's local z.
				ViewModel = GUIController.Instance.ActorWeaponPanel.ShowHero(selectModel, ModelPosition, 0.78f, (int)ModelPosition.z + (int)transform.parent.localPosition.z, false);

				if (ViewModel != null)
				{
					TurnOnTargetMove(ViewModel.transform);
				}
			}
		}

		/// <summary>
		/// Passes the counts to the list header, which prints them as now/max, for example 37/50.
		/// </summary>
		public void SetCountMax(int maxSize, int nowSize)
		{
			listView.SetCountMax(maxSize, nowSize);

		}


		/// <summary>
		/// Refreshes the team portraits from storage without touching the fixed texts.
		/// </summary>
		public void SetTeamView()
		{
			teamView.setTeam();

		}
	}
}
