/*
 * When SceneLoadManager reports no earlier run, this logs that test mode is on and opens the
 * serialized panel name through GUIController with a null second argument.
 */
using UnityEngine;
using Telreto.FxR.GUI;

public class TestPanelLoad : MonoBehaviour 
{
	[SerializeField]
	private string panelNameToLoad;

	public TestPanelLoad()
	{
	}
	
	void Start () 
	{
		if (!SceneLoadManager.Instance.IsWorkedOnceBefore)
		{
			Debug.Log("TestPanelLoad:::Test Mode enabled.");
			GUIController.Instance.OpenEntityPage(panelNameToLoad, null);
		}
			    
	}
}
