/*
 * Opens a link through Unity after each {user_id} placeholder is replaced with the current user's
 * id.
 */
using UnityEngine;
using System;

namespace Telreto.FxR.Api {
	public static class OpenURLUtil {
		public static void OpenURL(string url) {

			string openUrl = url;


			if (openUrl.Contains("{user_id}")) {

				openUrl = ReplaceUserId(openUrl);
			}

			Application.OpenURL(openUrl);
		}

		private static string ReplaceUserId(string url) {
			// Without a model manager or user data storage, the URL opens with the placeholder
			// left in it.
			if (ModelManager.Instance != null) {
				if (ModelManager.Instance.UserDataStorage != null) {
					return url.Replace("{user_id}", ModelManager.Instance.UserDataStorage.UserId);
				}	
			} 

			return url;
		} 
	}
}
