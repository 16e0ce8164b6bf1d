/*
 * Base for storage components, with an overridable Init, a bounds-checked list lookup and removal
 * of every child of a transform.
 */
using UnityEngine;
using System.Collections.Generic;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using Telreto.FxR.Util;

namespace Telreto.FxR
{
	public class StorageBase	: MonoBehaviour
	{
		protected bool isWorking;
		
		public virtual void Init() { }
		
		
		public virtual ModelBase GetSlotWithIndex(int index, List<ModelBase> m)
		{
			if(m != null)
			{
				if (index < m.Count)
					return m[index];
				return null;
			}
			return null;
		}
		
		public void ClearItem(Transform item)
		{
			while (item.GetChildCount() > 0)
			{
				var child							= item.GetChild(0);
				// Destroy takes effect only after the frame, so the child is detached first;
				// otherwise GetChild(0) would keep returning it and the loop would not end.
				child.parent						= null;
				Destroy(child.gameObject);
			}
		}
	}
}
