/*
 * Builds a one-line list by instantiating a prefab as a child of this transform and spacing it
 * along one axis by its child index, in the direction set by itemAddType. New children get scale
 * 1, and any ControllerBase on them is initialised with null metadata. The clear methods detach
 * children before destroying them, so the child count and indices drop at once even though
 * destruction waits until frame end.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class ListItemAdd : MonoBehaviour 
	{
		[SerializeField]
		Transform itemToAdd;
		[SerializeField]
		Transform subItemToAdd;
		[SerializeField]
		UIDraggablePanel listPanel;
		[SerializeField]
		public ItemAddType itemAddType = ItemAddType.HORIZONTAL_RIGHT;
		[SerializeField]
		Vector3 originalPosition = new Vector3(0,0,0);
		
		public Transform ItemToAdd
		{
			get
			{
				return itemToAdd;
			}
		}
		
		public Transform SubItemToAdd
		{
			get
			{
				return subItemToAdd;
			}
		}

		public UIDraggablePanel ListPanel
		{
			get { return listPanel; }
		}

		/// <summary>
		/// Index of the last child; -1 when there are none.
		/// </summary>
		public int EndPoint
		{
			get 
			{
				return transform.childCount - 1;
			}
		}
		
		// item을 자식으로 붙인다.
		public Transform AddItem()
		{
			return AddItem(itemToAdd);
		}
		
		/// <summary>
		/// A null item falls back to itemToAdd; if that is also null, the result is null.
		/// </summary>
		public Transform AddItem(Transform item)
		{
			if(item != null)
			{
				Transform addedItem = Instantiate(item) as Transform;
				// Counted before reparenting, so it equals the new child's index.
				int numberOfChildren = transform.GetChildCount();
				addedItem.parent = transform;
				addedItem.transform.localScale = new Vector3(1, 1, 1);
				
				if(itemAddType == ItemAddType.HORIZONTAL_LEFT)
				{
					// With scale reset to 1 the step is one unit per item: HORIZONTAL_RIGHT with 3
					// existing children puts the new one at originalPosition + (3,0,0), LEFT uses
					// -3 on x, TOP -3 on y and BOTTOM +3 on y.
					addedItem.localPosition = originalPosition + new Vector3(addedItem.localScale.x * numberOfChildren * (-1), 0, 0);
				}
				else if(itemAddType == ItemAddType.HORIZONTAL_RIGHT)
				{
					addedItem.localPosition = originalPosition + new Vector3(addedItem.localScale.x * numberOfChildren, 0, 0);
				}
				else if(itemAddType == ItemAddType.VERTICAL_TOP)
				{
					addedItem.localPosition = originalPosition + new Vector3(0, addedItem.localScale.y * numberOfChildren * (-1), 0);
				}
				else if(itemAddType == ItemAddType.VERTICAL_BOTTOM)
				{
					addedItem.localPosition = originalPosition + new Vector3(0, addedItem.localScale.y * numberOfChildren, 0);
				}

				ControllerBase controller = addedItem.GetComponent<ControllerBase>();

				if(controller != null)
					controller.Init(null);
				
				return addedItem;
			}
			else if(itemToAdd != null)
			{
				return AddItem(itemToAdd);
			}

			return null;
		}

		/// <summary>
		/// Removes the first length children; length must not exceed the child count, since
		/// GetChild fails past the end.
		/// </summary>
		public void ClearItemStart(int length)
		{
			for(int i = 0; i < length; i ++)
			{
				Transform cChild = transform.GetChild(0);
				cChild.parent = null;
				Destroy(cChild.gameObject);
			}
		}

		public void ClearItemEnd(int length)
		{
			for(int i = 0; i < length; i ++)
			{
				Transform cChild = transform.GetChild(transform.childCount-1);
				cChild.parent = null;
				Destroy(cChild.gameObject);
			}
		}

		public void ClearAt(int index)
		{
			Transform cChild = transform.GetChild(index);
			cChild.parent = null;
			Destroy(cChild.gameObject);
		}

		//그동안 붙어있던 모든 item을 다 제거한다.
		public void ClearItem()
		{
			// Detaching each child is what lets this loop end, since a child only waiting for
			// Destroy would still be counted.
			while(transform.GetChildCount() > 0)
			{
				Transform cChild = transform.GetChild(0);
				cChild.parent = null;
				Destroy(cChild.gameObject);
			}
		}
	}
}
