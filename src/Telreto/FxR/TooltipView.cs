/*
 * Positions a tooltip and sizes its background around the label text. It can also add a
 * directional arrow and a left portrait with a localized hero name. The arrow overload runs the
 * basic InitTooltip first because it places the arrow using the background dimensions that call
 * sets.
 */
using UnityEngine;
using System.Collections.Generic;
using Telreto.FxR.GUI;
namespace Telreto.FxR
{
	public class TooltipView : ViewBase
	{
		[SerializeField]
		private BaseLabelAdapter label;
		
		[SerializeField]
		private BaseLabelAdapter nameLabel;
		
		[SerializeField]
		private BaseSlicedSpriteAdapter nameBackground;
		
		[SerializeField]
		private BaseSlicedSpriteAdapter background;
		
		[SerializeField]
		private BaseSpriteAdapter arrow;
		
		[SerializeField]
		private BaseTextureAdapter leftPotrait;
		
		[SerializeField]
		private BaseSpriteAdapter leftSprite;

		[SerializeField]
		private List<GameObject> toMoveSeperately;
		
		public override void Init()
		{
			base.Init();
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
				
		public void InitTooltip(Vector2 position, string text)
		{
			//Set Label.
			label.text = text;
			transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
			if(nameBackground != null)
			{
			// With a name background, a label taller than 70 is moved down. For example, a height
			// of 100 gives (100 - 66) / 2 = 17. The shift is relative to the label's current
			// position. The background is at least 550 by 150.
			if(label.totalLocalSize.y + 80 > 150){
				float yy = label.totalLocalSize.y;
				yy-= 66;
				yy/=2;
				label.transform.localPosition-=new Vector3(0,yy,0);
			}
				background.dimensions = new Vector2(Mathf.Max(label.totalLocalSize.x + 70, 550), Mathf.Max(label.totalLocalSize.y + 80, 150));
			}
			else{
				// Without a name background, the box pads the text by 70 and 60, so a 200 by 40
				// label gives a 270 by 100 background.
				background.dimensions = new Vector2(label.totalLocalSize.x + 70, label.totalLocalSize.y + 60);
			}
		}
		
		public void InitTooltip(Vector2 position, string text, TooltipEntityMetadata.ArrowDirection direction, Vector2 arrowPosition)
		{
			InitTooltip(position, text);
			// Rotate is relative, so the turn of direction times 90 degrees is added to whatever
			// rotation the arrow already has.
			arrow.transform.Rotate(new Vector3(0, 0, ((int)direction)*90));
			switch (direction)
			{
				case TooltipEntityMetadata.ArrowDirection.BOTTOM:
				// The arrow sits on the named edge, offset by arrowPosition and pulled 7 units
				// inward vertically or 10 horizontally. For example, BOTTOM on a height of 180
				// with arrowPosition (0, 0) gives y = -83.
				arrow.transform.localPosition = new Vector3(arrowPosition.x, -1*background.dimensions.y/2 + arrowPosition.y + 7, arrow.transform.localPosition.z);
					break;
				case TooltipEntityMetadata.ArrowDirection.LEFT:
				arrow.transform.localPosition = new Vector3(arrowPosition.x + -1*background.dimensions.x/2 + 10, arrowPosition.y, arrow.transform.localPosition.z);
					break;
				case TooltipEntityMetadata.ArrowDirection.TOP:
				arrow.transform.localPosition = new Vector3(arrowPosition.x, 1*background.dimensions.y/2 + arrowPosition.y -7, arrow.transform.localPosition.z);
					break;
				case TooltipEntityMetadata.ArrowDirection.RIGHT:
				arrow.transform.localPosition = new Vector3(arrowPosition.x + 1*background.dimensions.x/2 -10, arrowPosition.y, arrow.transform.localPosition.z);
					break;
				default:
					break;
			}
		}
		
		public void SetPortrait(string skinName, bool isLeft)
		{
			if(leftPotrait != null && isLeft)
			{
				leftPotrait.mainTexture = ResourceManager.Instance.LoadThumbResource(skinName+"_HD");
				// skinName must end in three digits. "_012" becomes 12, which gives the key
				// "Hero.Hero_12.Name". A shorter name or non-digit characters make Substring or
				// int.Parse throw.
				string converted = skinName.Substring(skinName.Length-3);
				converted = int.Parse(converted).ToString();
				if(nameLabel != null){
				nameLabel.text = TextManager.Instance["Hero.Hero_" + converted + ".Name"];
				}
			}	
		}
	}
	}
