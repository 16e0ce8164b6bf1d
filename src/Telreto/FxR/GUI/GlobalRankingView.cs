/*
 * Result popup of the global ranking: Init builds sprite scalers, fills the fixed labels and hides
 * every league layout, the arrow and the maintain label. Callers then set rank and league text,
 * pick a layout with LeagueChange and fill it with SetAllLeaguInfo. Each LeagueInfo entry is one
 * layout of previous and current badges, and index 1 is treated as the maintain layout, which
 * shows only the current badge and a single maintain label. Init has to run first, because the
 * badge scalers it creates are what SetLeagueBadge draws through.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace Telreto.FxR.GUI
{
		public class GlobalRankingView : PopupView
		{
				[SerializeField] UILabel2 rewardCount;
				[SerializeField] UILabel2 myRanking;
				[SerializeField] UILabel2 myLeagueInfo;
				[SerializeField] UILabel2 mainTainLabel;
				[SerializeField] UISprite spriteIcon;
				[SerializeField] UIAtlas mainAtlas;
				[SerializeField] UISprite arrow;
				[SerializeField] UILabel2 badgeInfo;
				[SerializeField] GameObject particleMaintain;
				[SerializeField] StableLabels stableLabels;
				[SerializeField] List<LeagueInfo> leagueInfoList;
				SpriteScaler rewardIcon;
				[Serializable]
				private class StableLabels
				{
						[SerializeField] UILabel2 title;    
						[SerializeField] UILabel2 myRankingLabel;
						[SerializeField] UILabel2 rewardLabel;
						public void SetStableLabels()
						{
								
								title.text = TextManager.Instance ["GlobalRanking.GlobalRankingPopup.Title"];
								myRankingLabel.text = TextManager.Instance ["GlobalRanking.GlobalRankingPopup.MyRankingLabel"];
								rewardLabel.text = TextManager.Instance ["GlobalRanking.GlobalRankingPopup.RewardLabel"];
						}
				}
		
				[Serializable]
				private class LeagueInfo
				{
						[SerializeField] GameObject typeObject;
						[SerializeField] UILabel2 prevBadgeLabel;
						[SerializeField] UILabel2 currentBadgeLabel;
						[SerializeField] UISprite prevBadge;
						[SerializeField] UISprite currentBadge;
						[SerializeField] UIAtlas badgeAtlas;
						private SpriteScaler prevBadgeIcon;
						private SpriteScaler currentBadgeIcon;
					
						public void SetSpiteScaler()
						{
							prevBadgeIcon = new SpriteScaler(prevBadge, badgeAtlas);
							currentBadgeIcon = new SpriteScaler(currentBadge, badgeAtlas);
						}
				
						public void SetObject(bool setting)
						{
								typeObject.SetActive(setting);
						}
				
						/// <summary>
						/// Passing false leaves only the current badge visible, as the maintain
						/// layout needs.
						/// </summary>
						public void SetMaintainForm(bool setting)
						{
								prevBadgeLabel.enabled = setting;
								prevBadge.enabled = setting;
								currentBadgeLabel.enabled = setting;
						}
				
						/// <summary>
						/// viewPoint true targets the previous badge, false the current one;
						/// SetSpiteScaler must have run first.
						/// </summary>
						public void SetLeagueBadge(bool viewPoint, string leagueInfo)
						{
							if(viewPoint == true)
							{
								prevBadgeIcon.SetSprite(leagueInfo);
						}
						else
						{
								currentBadgeIcon.SetSprite(leagueInfo);
						}
				}
				
				public void SetLeagueLabel(bool viewPoint, string leagueInfo)
				{
						if(viewPoint == true)
						{
								prevBadgeLabel.text = leagueInfo;
						}
						else
						{
								currentBadgeLabel.text = leagueInfo;
						}
				}
		}
		
			public GlobalRankingView ()
				{
				}

		public override void Init ()
		{
				base.Init ();
				rewardIcon = new SpriteScaler(spriteIcon, mainAtlas);
				stableLabels.SetStableLabels();
						
				// Scalers are created before any layout is shown, and every layout starts hidden
				// so only the one picked by LeagueChange appears.
				foreach( LeagueInfo each in leagueInfoList)
				{
					each.SetSpiteScaler();
						each.SetObject(false);
				}
			 arrow.enabled = false;
			 mainTainLabel.enabled = false;
			 RewardInfo ();
		}
		protected override void OnDestroy ()
		{
				base.OnDestroy ();
		}
		
		public void SetMyRanking(int idx)
		{
				myRanking.text = idx.ToString ();
		}
		
		/// <summary>
		/// Localized league name plus the raw suffix: main Gold and sub II give the localized Gold
		/// name followed by II.
		/// </summary>
		public void SetMyLeagueLabel (string mainLeague, string subLeague)
		{
				myLeagueInfo.text = TextManager.Instance ["GlobalRanking.MainRanking.LeaguName." + mainLeague] + subLeague;
		}
		
		/// <summary>
		/// The arrow appears for every index except 1 and stays on until the next Init; the
		/// particle is hidden only for MaintainTopLeague.
		/// </summary>
		public void LeagueChange(int index, string changeGrade)
		{
				if(index != 1)
				{
						arrow.enabled = true;
				}
				badgeInfo.text = TextManager.Instance ["GlobalRanking.GlobalRankingPopup."+changeGrade];
				leagueInfoList[index].SetObject(true);
				if(changeGrade == "MaintainTopLeague")
				{
						particleMaintain.SetActive(false);
				}
				else
				{
						particleMaintain.SetActive(true);
				}
		}
		
		public void SetAllLeaguInfo(int index, string prevLeagueInfo, string prevSubLeagueInfo, string currentLeagueInfo, string currentSubLeagueInfo)
		{
				string prevLeagueLabel = TextManager.Instance ["GlobalRanking.MainRanking.LeaguName." + prevLeagueInfo] + prevSubLeagueInfo;
				string currentLeagueLabel = TextManager.Instance ["GlobalRanking.MainRanking.LeaguName." + currentLeagueInfo] + currentSubLeagueInfo;
				string prevLeaguImgInfo = "badge_" + prevLeagueInfo.ToLower() + "_" + prevSubLeagueInfo.ToLower();
				string currentLeaguImgInfo = "badge_" + currentLeagueInfo.ToLower() + "_" + currentSubLeagueInfo.ToLower();
				
				if(index == 1)
				{
						leagueInfoList[index].SetLeagueBadge(false, currentLeaguImgInfo);
						leagueInfoList[index].SetMaintainForm(false);
						mainTainLabel.enabled  = true;
						mainTainLabel.text = currentLeagueLabel; 
				}
				else
				{
						leagueInfoList[index].SetLeagueLabel(true, prevLeagueLabel);
						leagueInfoList[index].SetLeagueLabel(false, currentLeagueLabel);
						leagueInfoList[index].SetLeagueBadge(true, prevLeaguImgInfo);
						leagueInfoList[index].SetLeagueBadge(false, currentLeaguImgInfo);
				}
		}
		
		private void RewardInfo()
		{
		}
	}
}
