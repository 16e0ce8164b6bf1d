/*
 * Fills and fades an alarm popup: callers set title and message text, pick the visible message
 * header by alarm type, show a rank marker and a character thumbnail, then fade the panel by
 * calling discountPanelAlpha until it returns false. Init seeds the fade alpha, so it must run
 * before the first fade step, and viewOff hides the marker and face again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace Telreto.FxR.GUI
{
		public class AlarmPopupView : ViewBase
		{
				[SerializeField] protected UILabel2		titleLabel;
				[SerializeField] protected UILabel2		messageLabel;
				[SerializeField] protected GameObject	serverMsg;
				[SerializeField] protected GameObject	questMsg;
				[SerializeField] protected List<GameObject>		charAngles;
				[SerializeField] protected GameObject	charFaceObject;
				[SerializeField] protected UITexture	charFace;
		[SerializeField] protected UIPanel mainPanel;
		float panelAlphaValue;


				public AlarmPopupView ()
				{

				}
				public override void Init ()
				{
						base.Init ();
				panelAlphaValue = 0.8f;
				}

				protected override void OnDestroy ()
				{
						base.OnDestroy ();
				}

				public void setTitle( string _title )
				{
						titleLabel.text = _title;
				}
				public void setMessage( string _msg )
				{
						messageLabel.text = _msg;
				}
				/// <summary>
				/// Quest and achievement show the quest header, server shows the server header, and
				/// any other type hides both.
				/// </summary>
				public void setType( AlarmPopupController.ALARM_TYPE _type )
				{
						switch( _type )
						{
						case AlarmPopupController.ALARM_TYPE.QUEST:
						case AlarmPopupController.ALARM_TYPE.ACHIEVEMENT:	// 퀘스트 및 업적 메시지
								serverMsg.SetActive( false );
								questMsg.SetActive( true );
							break;
						case AlarmPopupController.ALARM_TYPE.SERVER:		// 서버 메시지
								serverMsg.SetActive( true );
								questMsg.SetActive( false );
							break;
						default:
								serverMsg.SetActive( false );
								questMsg.SetActive( false );
							break;
						}
				}
		/// <summary>
		/// The match ignores case: s, a, b and v show entries 0 to 3, so the list needs four
		/// entries; any other rank leaves every marker hidden, and a null rank throws on ToLower.
		/// </summary>
		public void setAngle( string _rank )
		{
				for( int i = 0; i < charAngles.Count; i++ )
				{
						charAngles[i].SetActive( false );
				}

				if( string.Equals( "s", _rank.ToLower() ) )
				{
						charAngles[0].SetActive( true );
				}
				if( string.Equals( "a", _rank.ToLower() ) )
				{
						charAngles[1].SetActive( true );
				}
				if( string.Equals( "b", _rank.ToLower() ) )
				{
						charAngles[2].SetActive( true );
				}
				if( string.Equals( "v", _rank.ToLower() ) )
				{
						charAngles[3].SetActive( true );
				}
		}
		/// <summary>
		/// Without a SkinName entry the previous texture stays, yet the face object is still shown.
		/// </summary>
		public void setCharacter( string _charId )
		{
				Hashtable tmpChar = ModelManager.Instance.LocalDataStorage.GetActorInfo( _charId );
				if( tmpChar != null && tmpChar.ContainsKey( "SkinName" ) )
				{
						charFace.mainTexture = ResourceManager.Instance.LoadThumbResource( tmpChar[ "SkinName" ] as string );
				}
				charFaceObject.SetActive( true );
		}
		public void viewOff()
		{
				for( int i = 0; i < charAngles.Count; i++ )
				{
						charAngles[i].SetActive( false );
				}
				charFaceObject.SetActive( false );
		}
		
	
		/// <summary>
		/// Each call lowers the shared alpha by 0.05 (0.8 becomes 0.75 on the first call) and
		/// applies it to the panel and both labels; at zero or below it returns false without
		/// applying it, so the last applied alpha stays positive.
		/// </summary>
		public bool discountPanelAlpha()
		{
			panelAlphaValue -= 0.05f;
			if (panelAlphaValue <= 0f)
			{
				return false;
			}
			mainPanel.alpha = panelAlphaValue;
			Color c = titleLabel.color;
			c.a = panelAlphaValue;
			titleLabel.color = c;
			c = messageLabel.color;
			c.a = panelAlphaValue;
			messageLabel.color = c;
			return true;
		}
	

	}

}
