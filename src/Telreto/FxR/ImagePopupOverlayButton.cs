/*
 * Each frame, shows the shadow object and places it along the bottom of a list cell while the list
 * has items, and hides it otherwise.
 */
using UnityEngine;

namespace Telreto.FxR{
	public class ImagePopupOverlayButton : MonoBehaviour {
		enum Position{
			BottomRight,
			Bottom,
			BottomLeft
		}

		[SerializeField]
		Position position;
		[SerializeField]
		UIListLazy list;
		[SerializeField]
		GameObject shadow;
		[SerializeField]
		Vector2 offset;

		[System.NonSerialized]
		public float additionalYValue;

		public void Start(){

		}

		public void Update(){
			if(!(list == null) && list.ItemCount != 0){
				shadow.SetActive(true);
				Vector3 newPosition = shadow.transform.localPosition;
				Vector3 size = shadow.GetComponentInChildren<UISlicedSprite>().transform.localScale;

				// Half the sliced sprite's height lifts it so its bottom edge sits at
				// additionalYValue + offset.y.
				newPosition.y = size.y/2.0f + additionalYValue + offset.y;
				
				// Bottom centres the sprite on the cell width; BottomLeft puts its left edge at 0
				// and BottomRight its right edge at the cell width, so a 200-wide cell and 40-wide
				// sprite give x 180 before offset.x.
				switch(position){
				case Position.Bottom:
					newPosition.x = list.CellSize.x/2.0f + offset.x;					
					break;
				case Position.BottomLeft:
					newPosition.x = size.x/2.0f + offset.x;
					break;
				case Position.BottomRight:
					newPosition.x = list.CellSize.x-size.x/2.0f + offset.x;
					break;
				}

				shadow.transform.localPosition = newPosition;
			}else{
				shadow.SetActive(false);
			}
		}
	}
}
