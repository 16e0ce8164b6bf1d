/*
 * Shows another player's slot: the equipped hero model, the actor's and weapon's name, level and
 * rank, a combined attack and speed stat, and option icons. SetViewHeroModel is the entry point.
 * It builds a SlotModel and asks SetActor to place the hero one frame later. It then fills the
 * info labels through SetInfoView, followed by the stats and options. Once the hero is shown,
 * TurnOnTargetMove keeps it on the heroPosition anchor each frame until the anchor stops moving,
 * and OnDestroy hands the hero back to the panel. Init runs first so the rank sprites and option
 * icons start hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;
using Telreto.FxR.GUI;
using UnityEngine;

public class OtherCharacterInfoView : ViewBase
{
     [SerializeField] private UILabel2 actorLevel;
        [SerializeField] private UILabel2 actorName;
        [SerializeField] private UISprite actorRank;

        /// <summary>
        /// Option icon slots, filled from index 0 upward by SetOptionInfoView; the list needs at
        /// least as many entries as icons to be shown.
        /// </summary>
        [SerializeField] private List<UISprite> options = new List<UISprite>();

        [SerializeField] private UILabel2 weaponLevel;
        [SerializeField] private UILabel2 weaponName;
        [SerializeField] private UISprite weaponRank;

        [SerializeField] private UILabel2 damageValue;
        [SerializeField] private UILabel2 speedValue;

        /// <summary>
        /// Anchor the shown hero follows; its position also decides world or local placement
        /// through CheckGlobal.
        /// </summary>
        [SerializeField] private Transform heroPosition;

        /// <summary>
        /// Set only when the delayed callback in SetActor runs, so it stays null until one frame
        /// after SetActor.
        /// </summary>
        private SlotToActor GUIActor;

        /// <summary>
        /// Last anchor position copied by TurnOnTargetMove; it starts at Vector3.one, so an anchor
        /// sitting at (1, 1, 1) at the first check is not copied.
        /// </summary>
        private Vector3 prevPosition = Vector3.one;

        private static Dictionary<string, int> aav;

        public override void Init()
        {
            base.Init();
            //enabled은 skin의 enabled와 다름.
            SetOptionDisable();
            actorRank.enabled =false;
            weaponRank.enabled = false;
        }

        protected override void OnDestroy()
        {
            // If the object is destroyed before SetActor's delayed callback ran, GUIActor is still
            // null and there is no hero to hide.
            if (GUIActor != null)
            {
                GUIController.Instance.ActorWeaponPanel.HideHeroForOnDestroy(GUIActor);
            }
            base.OnDestroy();
        }

        /// <summary>
        ///     슬롯정보를 출력해준다.
        /// </summary>
        /// <param name="otherSlotDataContainer">슬롯에 장착된 액터와 무기</param>
        public void SetViewHeroModel(OtherSlotDataContainer otherSlotDataContainer ,List<Color> rankColor)
        {
            SlotModel slotEquipedModel = otherSlotDataContainer.MakeSlotModel();
            SetActor(slotEquipedModel);
            if (slotEquipedModel.ActorModel != null)
                SetActorInfoView(TextManager.Instance["Hero." + slotEquipedModel.ActorModel.Id + ".Name"],
                    slotEquipedModel.ActorModel.Level.ToString(),
                    slotEquipedModel.ActorModel.ReinforceVal.ToString(),
                    slotEquipedModel.ActorModel.Rank,
                    rankColor);

            if (slotEquipedModel.WeaponModel != null)
                SetWeaponInfoView(TextManager.Instance["Weapon." + slotEquipedModel.WeaponModel.Id + ".Name"],
                    slotEquipedModel.WeaponModel.Level.ToString(),
                    slotEquipedModel.WeaponModel.ReinforceVal.ToString(),
                    slotEquipedModel.WeaponModel.Rank,
                    rankColor);
            else
            {
                SetInvisibleWeaponInfo();
            }

            // With a weapon, cooltime comes from it, else 0.28; the actor's Speed is converted to
            // an int and divided by 100. Example: cooltime 0.28 and Speed 140 give 0.28 / 1.4 =
            // 0.2. A cooltime of 0 shows Speed / 100 instead, so 140 gives 1.4.
            float speed;
            var cooltime = slotEquipedModel.WeaponModel != null ? slotEquipedModel.WeaponModel.Cooltime : 0.28f;
            var jumpPower = Convert.ToInt32(slotEquipedModel.ActorModel.Speed);
            var actorAttack = slotEquipedModel.ActorModel.Attack;
            // Without a weapon the attack sum uses 10 in its place.
            var weaponAttack = slotEquipedModel.WeaponModel != null ? slotEquipedModel.WeaponModel.Attack : 10f;

            speed = cooltime == 0 ? jumpPower / 100f : cooltime / (jumpPower / 100f);
            // Keeps at most two decimals and drops trailing zeros, so 0.2 prints "0.2" and 1.0
            // prints "1".
            var speedText = string.Format("{0:0.##}", speed);
            // Each term is truncated to int before summing: actor 12.7, no weapon (10) and bonus
            // 3.9 give 12 + 10 + 3 = 25.
            var attackText = string.Format("{0}", (int) actorAttack + (int) weaponAttack + (int) slotEquipedModel.BonusAttack);

            SetStatInfoView(attackText, speedText);

            SetOptionInfoView(slotEquipedModel);
        }

        public void SetActor(SlotModel slotModel)
        {
            // ShowHero runs one frame after this call. It gets scale 0.8, and an integer of -1004
            // plus the parent's local z (parent z 4 gives -1000). It also gets the CheckGlobal
            // result for the anchor. The follow coroutine starts only once the hero exists.
            StartCoroutine(
                DoAfter1Frame(
                    delegate
                    {
                        GUIActor = GUIController.Instance.ActorWeaponPanel.ShowHero(slotModel,
                            heroPosition.position, .8f, (int)(-1004f + transform.parent.localPosition.z), false, CheckGlobal(heroPosition.position));
                        StartCoroutine(TurnOnTargetMove());
                    }));
        }

        private IEnumerator DoAfter1Frame(Action action)
        {
            // Yielding any non-null value in a Unity coroutine waits one frame; 1f is not used as
            // a time.
            yield return 1f;
            if (action != null)
                action();
        }

        private IEnumerator TurnOnTargetMove()
        {
            while (true)
            {
                // Stops as soon as the anchor has not moved since the last copy, so the hero
                // follows only while the anchor keeps moving.
                if (prevPosition == heroPosition.position)
                    yield break;
                // The hero's own local z is kept; only x and y are taken from the anchor.
                var zPosition = GUIActor.transform.localPosition.z;

                // Small anchor coordinates are applied as a world position, large ones as a local
                // position.
                if (CheckGlobal(heroPosition.position))
                    GUIActor.transform.position = heroPosition.position;
                else
                    GUIActor.transform.localPosition = heroPosition.position;
                
                GUIActor.transform.localPosition = new Vector3(GUIActor.transform.localPosition.x,
                    GUIActor.transform.localPosition.y, zPosition);
                prevPosition = heroPosition.position;
                yield return 1;
            }
        }

        #region Global vs Local Position Check by System;

        /// <summary>
        /// Treats a position whose |x| + |y| is at most 10 as global: (0.5, -2) sums to 2.5 and
        /// returns true, while (300, 40) sums to 340 and returns false. z is ignored.
        /// </summary>
        private bool CheckGlobal(Vector3 position)
        {
            if (Math.Abs(position.x) + Math.Abs(position.y) > 10f)
                return false;
            
            return true;
        }

        #endregion

        public void SetActorInfoView(string name, string level, string reinforceValue, string rank, List<Color> rankColor)
        {
            SetInfoView(actorName,actorLevel,actorRank,name,level,reinforceValue,rank,rankColor);
        }

        public void SetWeaponInfoView(string name, string level, string reinforceValue, string rank, List<Color> rankColor)
        {
            SetInfoView(weaponName,weaponLevel,weaponRank,name,level,reinforceValue,rank,rankColor);
        }

        private void SetInfoView(UILabel2 lableName , UILabel2 labelLevel , UISprite rankSprite , string name , string level , string reinforceValue , string rank , List<Color> rankColor)
        {
            // Rank letters s, a, b, c, in any case, pick rankColor[0] to [3] for both name and
            // level. Any other rank leaves their colors as they were. A "c" rank needs rankColor
            // to hold at least four entries.
            switch (rank.ToLower())
            {
                case "s":
                    lableName.color = labelLevel.color = rankColor[0];
                    break;
                case "a":
                    lableName.color = labelLevel.color = rankColor[1];
                    break;
                case "b":
                    lableName.color = labelLevel.color = rankColor[2];
                    break;
                case "c":
                    lableName.color = labelLevel.color = rankColor[3];
                    break;
            }
            
            // A reinforce value of "3" gives "Name +3"; an empty string or "0" shows the name
            // alone.
            if (reinforceValue.Length > 0 && reinforceValue != "0")
                lableName.text = string.Format("{0} +{1}", name, reinforceValue);
            else
                lableName.text = name;
            labelLevel.text = "Lv." + level;
            // Rank "S" becomes sprite "common_rank_s", and the icon is shown whatever the rank
            // letter.
            rankSprite.spriteName = "common_rank_" + rank.ToLower();
            rankSprite.enabled = true;
        }

        private void SetInvisibleWeaponInfo()
        {
            // Only the weapon rank icon is hidden; the weapon name and level labels keep whatever
            // text they had.
            weaponRank.enabled = false;
        }

        //Option.
        private void SetOptionDisable()
        {
            foreach (var x in options)
            {
                x.enabled = false;
            }
        }
        private void SetOptionInfoView(SlotModel slotModel)
        {
            // All icons are hidden first, so a slot shown earlier leaves none behind.
            SetOptionDisable();
            //actor, weapon 둘다 존재해야 옵션표시함.
            if (slotModel.ActorModel == null || slotModel.WeaponModel == null)
                return;

            int count = 0;
            // Each non-blank actor option takes the next icon slot, in list order.
            foreach (var actorOption in slotModel.ActorModel.OptionList)
            {
                if (!actorOption.Trim().Equals(string.Empty))
                {
                    options[count].enabled = true;
                    options[count].spriteName = "pop_gotcha_icon_option_" + actorOption.ToLower();
                    count++;
                }
            }
            // Weapon options are added only when the actor's prefer value equals the weapon's
            // type, and only those not already in the actor's list, so a shared option shows once.
            // Example: actor ["Fire", ""] and weapon ["Fire", "Ice"] fill two icons, fire then
            // ice.
            if (slotModel.ActorModel.prefer == slotModel.WeaponModel.type)
            {
                foreach (var weaponOption in slotModel.WeaponModel.OptionList)
                {
                    if (!slotModel.ActorModel.OptionList.Contains(weaponOption))
                    {
                        if (!weaponOption.Trim().Equals(string.Empty))
                        {
                            options[count].enabled = true;
                            options[count].spriteName = "pop_gotcha_icon_option_" + weaponOption.ToLower();
                            count++;
                        }
                    }
                }
            }
        }

        public void SetStatInfoView(string damage, string speed)
        {
            damageValue.text = damage;
            speedValue.text = speed;
        }
}
