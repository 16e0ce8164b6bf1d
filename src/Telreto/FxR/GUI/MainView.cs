/*
 * Main lobby screen. Init hides debug-only buttons outside development builds and fills localized
 * labels. Index-based setters update each slot's hero and weapon name labels, rank sprites and
 * name colours, shadows and boards. Swap and ShadowSwap pass tween settings held in the nested
 * SwapHero to the actor weapon panel or to TelretoSwap. The index setters skip slots where i is
 * past the list end or the entry is null, but they do not guard negative indexes.
 */
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class MainView : ViewBase
    {
        /// <summary>
        /// Serialized so duration, delay, loop count, loop type and easing are set in the inspector
        /// and shared by both kinds of swap.
        /// </summary>
        [Serializable]
        private class SwapHero
        {
            [SerializeField]
            private float delay;
            [SerializeField]
            private LoopType loopType;
            [SerializeField]
            private EaseType easeType;

            [SerializeField]
            private float duration = 1.0f;
            [SerializeField]
            private int loop = 1;

            public void Swap(int clickedButton)
            {
                // Forwards the clicked button index together with the stored tween settings.
                GUIController.Instance.ActorWeaponPanel.SwapHero(clickedButton, this.duration, this.delay, this.loop, this.loopType, this.easeType);
            }

            // 그림자표시 유닛간 스왑
            public void ShadowSwap(Transform a, Transform b)
            {
                // Swaps two shadow transforms using the same tween settings as the hero swap.
                TelretoSwap.Swap(a, b, this.duration, this.delay, this.loop, this.loopType, this.easeType);
            }
        }

        /// <summary>
        /// Exposed so other code can show or hide the daily reward and package shop notification
        /// badges.
        /// </summary>
        public GameObject DailyRewardNotification { get { return dailyRewardNotification; } }
        public GameObject PackageShopNotification { get { return packageShopNotification; } }

        [SerializeField]
        List<UILabel2> heroNameList;
        [SerializeField]
        List<UISprite> heroRankList;
        [SerializeField]
        List<UILabel2> weaponNameList;
        [SerializeField]
        List<UISprite> weaponRankList;
        [SerializeField]
        List<Vector3> heroPosition;
        /// <summary>
        /// Returns the serialized list itself, so changes made by callers also change this view's
        /// list.
        /// </summary>
        public List<Vector3> HeroPosition { get { return heroPosition; } }

        /// <summary>
        /// Indexed by ModelUtil.ToIntRank(rank) in the rank setters, so it needs an entry for every
        /// value that method can return.
        /// </summary>
        [SerializeField]
        List<UnityEngine.Color> rankColor;

        [SerializeField]
        private SwapHero swapHero;

        [SerializeField]
        private GameObject cafeButton;
        [SerializeField]
        private GameObject couponButton;
        [SerializeField]
        private GameObject specialButton;
        [SerializeField]
        private GameObject tileSelectButton;

        [SerializeField]
        private GameObject allActorButton;
        [SerializeField]
        private GameObject allWeaponButton;
        [SerializeField]
        private GameObject allTeamMatchButton;
        [SerializeField]
        private GameObject PackageShopButton;
        [SerializeField]
        private GameObject InviteButton;

        [SerializeField]
        private GameObject AboutButton;
        [SerializeField]
        private GameObject MoreGameButton;
        [SerializeField]
        private GameObject GameExitButton;


        [SerializeField]
        private GameObject dailyRewardNotification;
        [SerializeField]
        private GameObject packageShopNotification;

        [SerializeField]
        List<UISprite> shadow;
        [SerializeField]
        List<GameObject> board;

        [SerializeField]
        List<UILabel2> labelBoard;
        [SerializeField]
        UILabel2 labelGlobalRanking;
        [SerializeField]
        UILabel2 labelAboutPopup;
        [SerializeField]
        UILabel2 labelMoreGame;
        [SerializeField]
        UILabel2 labelGameExit;
        [SerializeField]
        UILabel2 labelReward;
        [SerializeField]
        UILabel2 labelPackageShop;
        [SerializeField]
        UILabel2 teamInfoLabel;

        public override void Init()
        {
            // The all-actor, all-weapon and all-team-match buttons stay visible only in
            // development builds.
            if (UnityEngine.Debug.isDebugBuild == false)
            {
                allActorButton.SetActive(false);
                allWeaponButton.SetActive(false);
                allTeamMatchButton.SetActive(false);
            }

            if (labelPackageShop != null)
            {
                labelPackageShop.text = TextManager.Instance["Shop.StableLabels.Title"];
            }

            if (MoreGameButton != null)
            {
                MoreGameButton.SetActive(true);
            }
            if (labelMoreGame != null)
            {
                labelMoreGame.text = TextManager.Instance["Main.StableLabels.MoreGame"];
            }
            if (GameExitButton != null)
            {
                GameExitButton.SetActive(true);
            }
            if (labelGameExit != null)
            {
                labelGameExit.text = TextManager.Instance["Main.StableLabels.GameExit"];
            }
            // Together with the lines above, About, MoreGame and GameExit all end up inactive
            // after Init, while their labels still receive text.
            if (AboutButton != null)
            {
                AboutButton.SetActive(false);
            }
            if (MoreGameButton != null)
            {
                MoreGameButton.SetActive(false);
            }
            if (GameExitButton != null)
            {
                GameExitButton.SetActive(false);
            }
            // Every non-null board label starts with the empty-slot text.
            if (labelBoard != null && labelBoard.Count > 0)
            {
                for (int i = 0; i < labelBoard.Count; i++)
                {
                    if (labelBoard[i] != null)
                    {
                        labelBoard[i].text = TextManager.Instance["Main.StableLabels.EmptySlot"];
                    }
                }
            }
            if (labelGlobalRanking != null)
            {
                labelGlobalRanking.text = TextManager.Instance["Main.StableLabels.GlobalRanking"];
            }

            if (teamInfoLabel != null)
            {
                teamInfoLabel.text = TextManager.Instance["Main.StableLabels.TeamInformation"];
            }

            if (labelReward != null)
            {
                labelReward.text = TextManager.Instance["Main.StableLabels.DailyReward"];
            }
        }

        /// <summary>
        /// Activates the slot's label first and then sets its text; the bool overload only toggles
        /// visibility.
        /// </summary>
        public void SetHeroName(int i, string text)
        {
            SetHeroName(i, true);
            if (i < heroNameList.Count && heroNameList[i] != null)
            {
                heroNameList[i].text = text;
            }
        }

        public void SetHeroName(int i, bool enable)
        {
            if (i < heroNameList.Count && heroNameList[i] != null)
            {
                heroNameList[i].gameObject.SetActive(enable);
            }
        }

        /// <summary>
        /// Builds the sprite name from the lowercased rank, so rank "S" gives "common_rank_s", and
        /// recolours the hero name from rankColor. It needs both lists to have slot i and rankColor
        /// to be non-empty; rank must not be null.
        /// </summary>
        public void SetHeroRank(int i, string rank)
        {
            SetHeroRank(i, true);
            if (i < heroRankList.Count && i < heroNameList.Count &&
                heroRankList[i] != null && heroNameList[i] != null &&
                rankColor.Count != 0)
            {
                heroRankList[i].spriteName = "common_rank_" + rank.ToLower();
                heroNameList[i].color = rankColor[ModelUtil.ToIntRank(rank)];
            }
        }

        /// <summary>
        /// Only toggles the rank sprite; the name colour keeps its last value.
        /// </summary>
        public void SetHeroRank(int i, bool enable)
        {
            if (i < heroRankList.Count && heroRankList[i] != null)
            {
                heroRankList[i].gameObject.SetActive(enable);
            }
        }

        public void SetWeaponName(int i, string text)
        {
            SetWeaponName(i, true);
            if (i < weaponNameList.Count && weaponNameList[i] != null)
            {
                weaponNameList[i].text = text;
            }
        }

        public void SetWeaponName(int i, bool enable)
        {
            if (i < weaponNameList.Count && weaponNameList[i] != null)
            {
                weaponNameList[i].gameObject.SetActive(enable);
            }
        }

        /// <summary>
        /// Same as SetHeroRank, but for weapon slots: the rank sprite plus the weapon name colour.
        /// </summary>
        public void SetWeaponRank(int i, string rank)
        {
            SetWeaponRank(i, true);
            if (i < weaponRankList.Count && i < weaponNameList.Count &&
                weaponRankList[i] != null && weaponNameList[i] != null &&
                rankColor.Count != 0)
            {
                weaponRankList[i].spriteName = "common_rank_" + rank.ToLower();
                weaponNameList[i].color = rankColor[ModelUtil.ToIntRank(rank)];
            }
        }

        public void SetWeaponRank(int i, bool enable)
        {
            if (i < weaponRankList.Count && weaponRankList[i] != null)
            {
                weaponRankList[i].gameObject.SetActive(enable);
            }
        }

        /// <summary>
        /// Shadow and board setters only toggle visibility, with the same bounds and null checks as
        /// the name setters.
        /// </summary>
        public void SetShadow(int i, bool enable)
        {
            if (i < shadow.Count && shadow[i] != null)
            {
                shadow[i].gameObject.SetActive(enable);
            }
        }

        public void SetBoard(int i, bool enable)
        {
            if (i < board.Count && board[i] != null)
            {
                board[i].gameObject.SetActive(enable);
            }
        }

        public void Swap(int clickedButton)
        {
            this.swapHero.Swap(clickedButton);
        }

        /// <summary>
        /// These button setters have no null check, so the serialized references must be assigned.
        /// </summary>
        public void SetCafeButtonEnabled(bool isEnabled)
        {
            this.cafeButton.SetActive(isEnabled);
        }

        public void SetCouponButtonEnabled(bool isEnabled)
        {
            this.couponButton.SetActive(isEnabled);
        }

        public void SetSpecialGotchaEnabled(bool isEnabled)
        {
            this.specialButton.SetActive(isEnabled);
        }

        public void SetTileSelectEnabled(bool isEnabled)
        {
            this.tileSelectButton.SetActive(isEnabled);
        }

        public void SetPackageShopButtonOffEnabled(bool isEnabled)
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    } // MainView
} // Telreto.FxR.GUI
