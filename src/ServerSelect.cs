/*
 * Draws an immediate-mode screen where a text area edits ApiManager's default server URL every
 * frame and a button loads the "Intro" scene.
 */
using UnityEngine;
using Telreto.FxR.Api;

public class ServerSelect : MonoBehaviour
{
	GUIContent tmpGUITextContent = new GUIContent();
	
	public ServerSelect()
	{
	}
			
	void OnGUI()
	{
		ApiManager.Instance.DefaultServerUrl = GUI.TextArea(new Rect(100, 100, 300, 50), ApiManager.Instance.DefaultServerUrl);
		if (GUI.Button(new Rect(100,200,100,100),"Start Game"))
		{
			Application.LoadLevel("Intro");
		}
	}
}
