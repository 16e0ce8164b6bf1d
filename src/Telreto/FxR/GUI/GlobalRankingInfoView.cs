/*
 * Info popup for the global ranking: Init fills title, description and offline note from localized
 * text, then shows either the offline objects or the online objects depending on OfflineManager's
 * mode.
 */
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace Telreto.FxR.GUI
{
		public class GlobalRankingInfoView : PopupView
		{
				[SerializeField] UILabel2 title;
				[SerializeField] UILabel2 description;
				[SerializeField] UILabel2 leagueInfo;
				[SerializeField] UILabel2 rank;
				[SerializeField] UILabel2 QualificationText;
				[SerializeField] LazyTexture lazyTexture;
				[SerializeField] UILabel2 offlineInfo;
				[SerializeField] List<GameObject> onlineObject;
				[SerializeField] List<GameObject> offlineObject;
			
				public GlobalRankingInfoView ()
				{
				}

				public override void Init ()
				{
						base.Init ();	
						title.text = TextManager.Instance ["GlobalRanking.InfoPopup.Title"];
						description.text = TextManager.Instance ["GlobalRanking.InfoPopup.Contents"];
						offlineInfo.text = TextManager.Instance ["GlobalRanking.InfoPopup.OfflineInfoText"];

						// Both lists are switched on every Init so the view matches the current
						// mode whatever state it was left in; league info is only filled in online
						// mode.
						if(OfflineManager.Instance.IsOfflineMode == true)
						{
								foreach (GameObject each in offlineObject)
								{
										each.SetActive(true);
								}

								foreach (GameObject each in onlineObject)
								{
										each.SetActive(false);
								}
						}
						else
						{
								foreach (GameObject each in offlineObject)
								{
										each.SetActive(false);
								}

								foreach (GameObject each in onlineObject)
								{
										each.SetActive(true);
								}
								SetLeagueInfo();
						}
				}
		protected override void OnDestroy ()
		{
				base.OnDestroy ();
		}

		public void SetBannerImage(string url)
		{
		}

		private void SetLeagueInfo()
		{
		}

		public void SetMyStat(bool checkException, string exceptionType)
		{

		}

		}

}
