/*
 * Builds child panels under this object from a serialized list of resource paths. Awake runs
 * AddSubPanels once, and it loads each "OutGame/"-prefixed GUI resource, instantiates it as a
 * child and resets its scale; the _isAdded flag keeps repeated calls from adding duplicates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class AddSubPanel: MonoBehaviour
	{
		[SerializeField] private bool _isAdded = false;
		[SerializeField] private List<string> subPanelPathList = new List<string>();
		public void AddSubPanels()
		{
			if(_isAdded == true)
				return;

			for(int index = 0; index < subPanelPathList.Count; index++)
			{
				AddSubPanels(index);
			}
			// The flag is set even when some entries failed to load, so this overload does not
			// retry them later.
			_isAdded = true;
		}
		public void AddSubPanels(int target)
		{
			if(target < subPanelPathList.Count)
			{
				Component res = (Component) ResourceManager.Instance.LoadGUIResource("OutGame/" + subPanelPathList[target]);
				GameObject obj = res == null ? null : res.gameObject;
				if(obj == null)
				{
					return;
				}
				
				GameObject subPanel = Instantiate(obj) as GameObject;
				subPanel.transform.parent = transform;
				// Each local position component is divided by the matching local scale component
				// before the scale is reset to 1; e.g. a local x of 10 at scale x 2 becomes 5.
				subPanel.transform.localPosition = new Vector3(subPanel.transform.localPosition.x / subPanel.transform.localScale.x, subPanel.transform.localPosition.y / subPanel.transform.localScale.y, subPanel.transform.localPosition.z / subPanel.transform.localScale.z);
				subPanel.transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}
		void Awake()
		{
			if(_isAdded == false)
			{
				AddSubPanels();
			}
		}
	}
}
