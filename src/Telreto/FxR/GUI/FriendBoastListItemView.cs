/*
 * One row of a friend list for boasting: SetItemInfo fills face and name from the stored friend
 * record, SetRankInfo shows the position, and SetButtonEnable makes the row's button clickable or
 * not.
 */
using UnityEngine;
using Telreto.FxR;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace Telreto.FxR.GUI
{
		public class FriendBoastListItemView : ViewBase
		{
				[SerializeField] LazyTexture face;
				[SerializeField] UILabel2 Rank;
				[SerializeField] UILabel2 NickName;
				[SerializeField] UILabel2 buttonLabel;
				[SerializeField] Color disabled;
				[SerializeField] GameObject button;
				[SerializeField] UISprite buttonSprite;
				Color enabledColor = new Color(1f, 1f, 1f, 1f);


				public FriendBoastListItemView ()
				{
				}

				public override void Init ()
				{
						base.Init ();
						buttonLabel.text = TextManager.Instance ["Boast.Title"];
				}

				public void SetItemInfo(string userid)
				{
						// A null id leaves the row untouched; otherwise the storage lookup result
						// is used directly.
						if(userid != null)
						{
								FriendModel fm = ModelManager.Instance.FriendsStorage[userid];
								if(string.IsNullOrEmpty(fm.ProfileImageUrl) == false)
								{
										face.SetTexture (fm.ProfileImageUrl);
										face.gameObject.SetActive(true);
								}
								else
								{
										face.gameObject.SetActive(false);
								}
								NickName.text = fm.Name;
						}

				}

		public void SetRankInfo(int idx)
		{
				Rank.text = idx.ToString();
		}

		/// <summary>
		/// Turning off the BoxCollider stops NGUI input on the button, and the sprite is tinted
		/// with the inspector color or opaque white.
		/// </summary>
		public void SetButtonEnable(bool enable)
		{
				button.GetComponent<BoxCollider>().enabled = enable;
				buttonSprite.color = (enable) ? enabledColor : disabled;
		}

		}

}
