/*
 * Static helpers that build popup metadata and pass it, with a prefab path, to
 * GUIController.Instance.OpenEntityPopup (or OpenEntityAlramPopup for alarms). Text-key overloads
 * look up "<key>.Title" and "<key>.Contents" in TextManager and may run the contents through
 * string.Format. Short overloads forward to fuller ones with null callbacks. All alert variants
 * share one panel path and differ only in the Style string, the callbacks and TitleIconPath, which
 * the private MakeEntityData builders fill in. Some popups get a typed metadata object; others get
 * string-keyed EntityMetaData entries, so renaming a key changes what the opened panel receives.
 */
using System;
using UnityEngine;

using System.Collections.Generic;
using Telreto.FxR;
using Telreto.FxR.GUI;
using Telreto.FxR.Api;
using Telreto.FxR.Common;

public static class PopupUtil {
	
	/// <summary>
	/// Plain tooltip: only message, position and sequence number are set, so skip and arrow fields
	/// keep their defaults; returns whatever OpenEntityPopup returns.
	/// </summary>
	public static GameObject ShowTooltip (int current, Vector2 position, string text)
	{
		TooltipEntityMetadata data = new TooltipEntityMetadata () {
			Message=text,
			Position=position,
			TooltipNum=current
		};
		
		return GUIController.Instance.OpenEntityPopup ("Page/Common/Tooltip", data);
	}
	
	/// <summary>
	/// Picks one of two prefabs from the tutorial info: any direction other than NONE opens the
	/// arrow tooltip, and NONE opens the character tooltip with a portrait skin. The skip flags are
	/// copied in both cases.
	/// </summary>
	public static GameObject ShowTooltip (int current, TutorialManager.TutorialInfo tooltipInfo, string text)
	{
		TooltipEntityMetadata data = new TooltipEntityMetadata () {
			Message=text,
			Position=tooltipInfo.position,
			TooltipNum=current,
			Skippable=tooltipInfo.skippable,
			TimeSkipable=tooltipInfo.TimeSkippable
		};
		
		if(tooltipInfo.direction != TooltipEntityMetadata.ArrowDirection.NONE){
			// Direction is passed as the enum member's name, not its numeric value.
			data.Direction = tooltipInfo.direction.ToString ();
			data.ArrowPosition = tooltipInfo.arrowPosition;
			return GUIController.Instance.OpenEntityPopup ("Page/Common/ArrowTooltip", data);
		}
		// Reached only when direction is NONE, so SkinName is set here and the arrow fields stay
		// unset.
		data.SkinName = tooltipInfo.potrait;
		return GUIController.Instance.OpenEntityPopup ("Page/Common/CharacterTooltip", data);
	}

	public static void ShowImagePopup(string imageUrl, string linkUrl) {
		// The link URL is captured in a closure that runs as the okay action; no cancel action is
		// given.
		ShowImagePopup (imageUrl, delegate() {
			OpenURLUtil.OpenURL(linkUrl);
		}, null);
	}
	
	public static void ShowImagePopup (string imageUrl)
	{
		ShowImagePopup (imageUrl, null, null);
	}
	
	/// <summary>
	/// Null actions are still added as entries, just with null values.
	/// </summary>
	public static void ShowImagePopup (string imageUrl, Action okayAction, Action cancelAction)
	{
		GUIController.Instance.OpenEntityPopup ("Popup/ImagePopup/ImagePopupPanel", new EntityMetaData () {
			{"url", imageUrl},
			{"okay_action", okayAction},
			{"cancel_action", cancelAction}
		});
	}
	
	/// <summary>
	/// The callback takes a string, and it is stored under its own key rather than "okay_action".
	/// </summary>
	public static void ShowEventVotePopup (string message, Action<string> okayAction)
	{
		GUIController.Instance.OpenEntityPopup ("Popup/EventVotePopup/EventVotePopupPanel", new EntityMetaData () {
			{ "msg", message },
			{ "okay_action_type_string", okayAction }
		});
	}

    public static void ShowImageButtonPopup(string message, string configData, string imageUrl)
    {
        GUIController.Instance.OpenEntityPopup("Popup/AlertPopup/ImageButtonPopup/ImageButtonPopupPanel", new EntityMetaData() {
            { "msg", message },
            { "config_data", configData },
            { "image_url", imageUrl }
        });
    }
	
	/// <summary>
	/// Same panel as the URL variants, but it is given a single texture under "texture" instead of
	/// a URL.
	/// </summary>
	public static void ShowImagePopup (Texture tex)
	{
		GUIController.Instance.OpenEntityPopup ("Popup/ImagePopup/ImagePopupPanel", new EntityMetaData () {
			{ "texture", tex }
		});
	}
	
	/// <summary>
	/// A list of textures goes under "texture_list", a key separate from the single-texture one.
	/// </summary>
	public static void ShowImagePopup (List<Texture> tex)
	{
		GUIController.Instance.OpenEntityPopup ("Popup/ImagePopup/ImagePopupPanel", new EntityMetaData () {
			{ "texture_list", tex }
		});
	}
	
	/// <summary>
	/// cost is shown as given; the inventory purchase flow passes strings like " x 50" built from
	/// the product price.
	/// </summary>
	public static void ShowCustomPopup (string title,string msg,string cost,Action okAction)
	{
		GUIController.Instance.OpenEntityPopup ("Popup/InvenAddPopupPanel", new EntityMetaData () {
			{ "title", title },
			{ "msg", msg },
			{ "cost", cost },
			{ "okay_action", okAction }
		});
	}

    /// <summary>
    /// Goes through OpenEntityAlramPopup rather than OpenEntityPopup and returns the created
    /// object.
    /// </summary>
    public static GameObject ShowAlramPopup(string title, string msg, AlarmPopupController.ALARM_TYPE type, Action endAction)
	{
		GameObject obj = GUIController.Instance.OpenEntityAlramPopup ("Popup/AlarmPopupPanel", new EntityMetaData () {
			{ "title", title },
			{ "msg", msg },
			{ "type", type },
			{ "End_Action", endAction }
		});

		return obj;
	}

	/// <summary>
	/// Same as the overload above, with rank and character id added as extra entries.
	/// </summary>
	public static GameObject ShowAlramPopup(string title, string msg, AlarmPopupController.ALARM_TYPE type, string _rank, string _charId, Action endAction)
	{
		GameObject obj = GUIController.Instance.OpenEntityAlramPopup ("Popup/AlarmPopupPanel", new EntityMetaData () {
			{ "title", title },
			{ "msg", msg },
			{ "type", type },
			{ "rank", _rank },
			{ "charId", _charId },
			{ "End_Action", endAction }
		});
		
		return obj;
	}

	public static void ShowHelpPopup (string title, string message, Action okayAction)
	{
		// No style is passed, so Style keeps the metadata's default.
		GUIController.Instance.OpenEntityPopup ("Popup/HelpPopupPanel", MakeEntityData (title, message, okayAction));
	}

	public static void ShowHelpPopup (string title, string message)
	{
		ShowHelpPopup (title, message, null);
	}
	
	public static void ShowAlertPopup (string title, string message)
	{
		ShowAlertPopup (title, message, null);
	}
	
	public static void ShowAlertPopup (string title, string message, Action okayAction)
	{
		GUIController.Instance.OpenEntityPopup ("Popup/AlertPopupPanel", MakeEntityData (title, message, okayAction));
	}
	
	public static void ShowAlertPopupTextKey (string textKey)
	{
		ShowAlertPopupTextKey (textKey, null);
	}
	
	/// <summary>
	/// The key is a prefix; for example "Shop.X" reads "Shop.X.Title" and "Shop.X.Contents".
	/// </summary>
	public static void ShowAlertPopupTextKey (string textKey, Action okayAction)
	{
		string title = TextManager.Instance [textKey + ".Title"];
		string message = TextManager.Instance [textKey + ".Contents"];
		
		ShowAlertPopup (title, message, okayAction);
	}
	
	public static void ShowAlertPopupTextKey (string textKey, string[] args, Action okAction)
	{
		ShowAlertPopupTextKey (textKey, args, null, okAction);
	}
	
	public static void ShowAlertPopupTextKey (string textKey, string[] args, string spriteName, Action okAction)
	{
		string title = TextManager.Instance [textKey + ".Title"];
		// The contents text must contain placeholders that the args fill; for example "{0} needs
		// {1}" with {"A","B"} gives "A needs B". A placeholder index beyond args.Length makes
		// string.Format throw FormatException.
		string message = string.Format (TextManager.Instance [textKey + ".Contents"], args);
		
		PopupEntityMetaData data = MakeEntityData (title, message, okAction);
		
		// A null sprite name leaves TitleIconPath at its default.
		if (spriteName != null)
				data.TitleIconPath = spriteName;
		
		GUIController.Instance.OpenEntityPopup ("Popup/AlertPopupPanel", data);
	}
	
	//Loading Popup Show
	public static void ShowLoadingPopupTextKey (string textKey)
	{
		// Unlike the alert helpers, the key is used as is, with no ".Title"/".Contents" suffix.
		string loadingMessage = TextManager.Instance [textKey];
		ShowLoadingPopupText (loadingMessage);
	}
	
	public static void ShowLoadingPopupText (string text)
	{
		PopupEntityMetaData meta = new PopupEntityMetaData () {
			Message = text
		};
		GUIController.Instance.OpenEntityPopup ("Popup/LoadingPopupPanel", meta);
	}
		
	public static void ShowLoadingPopupNoRabbitTextKey (string textKey)
	{
		string loadingMessage = TextManager.Instance [textKey];
		ShowLoadingPopupNoRabbitText (loadingMessage);
	}
	
	/// <summary>
	/// Same metadata as ShowLoadingPopupText, but it opens a different prefab.
	/// </summary>
	public static void ShowLoadingPopupNoRabbitText (string text)
	{
		PopupEntityMetaData meta = new PopupEntityMetaData () {
			Message = text
		};
		GUIController.Instance.OpenEntityPopup ("Popup/LoadingPopupNoRabbitPanel", meta);
	}
	
	public static void ShowLoadingOverlayPopupTextKey (string textKey)
	{
		string loadingMessage = TextManager.Instance [textKey];
		ShowLoadingOverlayPopupText (loadingMessage);
	}	
	
	/// <summary>
	/// Sets isOverlayPanel, which marks the kind of panel the shop and loading flows later close
	/// with CloseEntityAllOverlayPanels.
	/// </summary>
	public static void ShowLoadingOverlayPopupText (string text)
	{
		PopupEntityMetaData meta = new PopupEntityMetaData () {
			Message = text, isOverlayPanel = true
		};
		GUIController.Instance.OpenEntityPopup ("Popup/LoadingOverlayPopupPanel", meta);
	}
	
	public static void ShowSimpleAlert (string textkey)
	{
		string msg = TextManager.Instance [textkey+".Title"];
		string message = TextManager.Instance [textkey+".Contents"];
		

		
		// SINGLE style with no okay or cancel action.
		PopupEntityMetaData data = MakeEntityData (msg, message, null , null, AlertPopupType.SINGLE.ToString ());
		
		GUIController.Instance.OpenEntityPopup ("Popup/AlertPopupPanel", data);
	}
	
	
	
	public static void ShowAlertPopupOKCancel (string textkey, Action okayAction)
	{
		string title = TextManager.Instance [textkey+".Title"];
		string message = TextManager.Instance [textkey+".Contents"];
		
		// The looked-up strings go to the (title, msg, Action) overload, so they are not looked up
		// again as keys.
		ShowAlertPopupOKCancel (title, message, okayAction);
	}

	public static void ShowAlertPopupOKCancel (string textkey, Action okayAction, Action cancelAction)
	{
		string title = TextManager.Instance [textkey+".Title"];
		string message = TextManager.Instance [textkey+".Contents"];
		
		// DOUBLE style; both callbacks are passed through even when null.
		PopupEntityMetaData data = MakeEntityData (title, message, okayAction , cancelAction, AlertPopupType.DOUBLE.ToString());
		
		GUIController.Instance.OpenEntityPopup ("Popup/AlertPopupPanel", data);
	}	
	
	public static void ShowAlertPopupOKCancel (string textkey, Action okayAction, string sprite)
	{
		string title = TextManager.Instance [textkey+".Title"];
		string message = TextManager.Instance [textkey+".Contents"];
		
		PopupEntityMetaData data = MakeEntityData (title, message, okayAction, AlertPopupType.DOUBLE.ToString());
		// Set even when sprite is null, unlike the args overloads, which skip a null sprite.
		data.TitleIconPath = sprite;
		
		GUIController.Instance.OpenEntityPopup ("Popup/AlertPopupPanel", data);
	}		

	public static void ShowAlertPopupOKCancel (string textkey, string[] args, Action okAction)
	{
		// Both this and the overload below forward to the five-argument version with a null sprite
		// name.
		ShowAlertPopupOKCancel (textkey, args, null, okAction, null);
	}
	
	public static void ShowAlertPopupOKCancel (string textkey, string[] args, Action okAction, Action cancelAction)
	{
		ShowAlertPopupOKCancel (textkey, args, null, okAction, cancelAction);
	}
	
	public static void ShowAlertPopupOKCancel (string textkey, string[] args, string spriteName, Action okAction)
	{
		string title = TextManager.Instance [textkey+".Title"];
		string message = string.Format (TextManager.Instance [textkey + ".Contents"], args);
		
		// Same result as the five-argument overload with a null cancel action.
		PopupEntityMetaData data = MakeEntityData (title, message, okAction, null, AlertPopupType.DOUBLE.ToString ());
		
		if (spriteName != null)
			data.TitleIconPath = spriteName;
		
		GUIController.Instance.OpenEntityPopup ("Popup/AlertPopupPanel", data);
	}
	
	public static void ShowAlertPopupOKCancel (string textkey, string[] args, string spriteName, Action okAction, Action cancelAction)
	{
		string title = TextManager.Instance [textkey+".Title"];
		string message = string.Format (TextManager.Instance [textkey + ".Contents"], args);
		
		PopupEntityMetaData data = MakeEntityData (title, message, okAction, cancelAction, AlertPopupType.DOUBLE.ToString ());
		
		if (spriteName != null)
			data.TitleIconPath = spriteName;
		
		GUIController.Instance.OpenEntityPopup ("Popup/AlertPopupPanel", data);
	}
	
	public static void ShowAlertPopupOKCancel (string title, string msg, Action okAction)
	{
		// Takes literal title and message, not text keys; DOUBLE style with no cancel action.
		GUIController.Instance.OpenEntityPopup ("Popup/AlertPopupPanel", MakeEntityData (title, msg, okAction, AlertPopupType.DOUBLE.ToString ()));
	}


	public static void ShowRewardAlertPopupOKCancel (string title, string msg, string reward_msg, Action okAction)
	{
		// The only caller of the reward-message builder; it opens a separate reward panel.
		GUIController.Instance.OpenEntityPopup ("Popup/AlertRewardPopupPanel", MakeEntityData (title, msg, reward_msg, okAction, null, AlertPopupType.DOUBLE.ToString ()));
	}

	/// <summary>
	/// The builders chain from three arguments to four to five, each adding a null: first the
	/// style, then the cancel action.
	/// </summary>
	private static PopupEntityMetaData MakeEntityData (string title, string msg, Action okAction)
	{
		return MakeEntityData (title, msg, okAction, null);
	}
	
	private static PopupEntityMetaData MakeEntityData (string title, string msg, Action okAction, string style)
	{
		return MakeEntityData (title, msg, okAction, null, style);
	}

	/// <summary>
	/// Same as the five-argument builder but also fills SetRewardMessage. Every popup built here
	/// uses the NORMAL_POPUP sound type, and Style is set only when non-null.
	/// </summary>
	private static PopupEntityMetaData MakeEntityData (string title, string msg,  string reward_msg, Action okAction, Action cancelAction, string style)
	{
		PopupEntityMetaData meta = new PopupEntityMetaData () {				//Making PopupEntityMetaData
			Title = title,
			Message = msg,
			SetRewardMessage = reward_msg,
			OkayAction = okAction,
			CancelAction = cancelAction,
			SoundType = SoundType.NORMAL_POPUP.ToString()
		};
		
		if (style != null)													//Checking Exceptional Case
			meta.Style = style;
		
		return meta;
	}	


	/// <summary>
	/// Shared builder for every alert and help popup in this class.
	/// </summary>
	private static PopupEntityMetaData MakeEntityData (string title, string msg, Action okAction, Action cancelAction, string style)
	{
		PopupEntityMetaData meta = new PopupEntityMetaData () {				//Making PopupEntityMetaData
			Title = title,
			Message = msg,
			OkayAction = okAction,
			CancelAction = cancelAction,
			SoundType = SoundType.NORMAL_POPUP.ToString()
		};
		
		if (style != null)													//Checking Exceptional Case
			meta.Style = style;
		
		return meta;
	}
}
