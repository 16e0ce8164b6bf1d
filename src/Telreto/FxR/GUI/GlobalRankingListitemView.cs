/*
 * One row of the global ranking list: SetItemInfo fills face, score, name and the own-row tag,
 * SetRankInfo the position, and SetCrown shows or hides a medal crown.
 */
using UnityEngine;
using Telreto.FxR;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace Telreto.FxR.GUI
{
		public class GlobalRankingListitemView : ViewBase
		{
				[SerializeField] LazyTexture face;
				[SerializeField] UILabel2 rank;
				[SerializeField] UILabel2 score;
				[SerializeField] UILabel2 nickName;
				[SerializeField] UITexture myTag;
				[SerializeField] UISprite crown;
				
				public GlobalRankingListitemView ()
				{
				}
				
				public override void Init ()
				{
						base.Init ();
				}
				
				/// <summary>
				/// The score parameter hides the field of the same name, hence this.score. An empty
				/// userId shows the localized no-name text, and mine toggles the own-row tag.
				/// </summary>
				public void SetItemInfo(string userId, long score, bool mine, string profileUrl)
				{
						if(string.IsNullOrEmpty(profileUrl) == false)
						{
								face.SetTexture (profileUrl);
								face.gameObject.SetActive(true);
						}
						else
						{
								face.gameObject.SetActive(false);
						}
						
						this.score.text = score.ToString();
						
						if(string.IsNullOrEmpty(userId) == true)
						{
								nickName.text = TextManager.Instance ["GlobalRanking.MainRanking.NoNameUser"];
						}
						else
						{
								nickName.text = userId;
						}
						
						myTag.enabled = mine;                
				}
				
				public void SetRankInfo(int idx)
				{
						rank.text = idx.ToString ();
				}
				
				public void SetCrown(bool setting )
				{
						crown.enabled = setting;
				}


		/// <summary>
		/// medalStanding 0, 1 and 2 pick the gold, silver and bronze sprites; any other value keeps
		/// the current sprite while still applying setting.
		/// </summary>
		public void SetCrown(bool setting, int medalStanding)
		{
			crown.enabled = setting;
			switch (medalStanding)
			{
				case 0:
					crown.spriteName = "common_icon_gold";
					break;
				case 1:
					crown.spriteName = "common_icon_silver";
					break;
				case 2:
					crown.spriteName = "common_icon_bronze";
					break;
			}
		}
		
		
		}

}
