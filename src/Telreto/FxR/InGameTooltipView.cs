/*
 * Sizes a tk2d tooltip background around its label text, can place and rotate an arrow on one
 * edge, and shows a hero portrait with the hero's localized name. The InitTooltip overload with a
 * direction runs the plain sizing first, so the arrow is placed against the final background
 * scale. When a name background is present the box has a minimum size and tall text is moved down.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{
    public class InGameTooltipView : global::Telreto.FxR.GUI.ViewBase
    {
        [SerializeField]
        private BaseLabelAdapter labelAdapter;

		[SerializeField]
		private BaseLabelAdapter nameLabelAdapter;

		[SerializeField]
		private tk2dSlicedSprite nameBackground;
        [SerializeField]
        private tk2dSlicedSprite background;
        [SerializeField]
        private tk2dSprite arrow;

        [SerializeField]
        private UITexture leftPotrait;
		[SerializeField]
		private tk2dSprite leftSprite;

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
			labelAdapter.text = text;
			// relativeSize is read after the text is set, because it depends on the text; below it
			// is multiplied by the label's local scale.
			Vector2 textSize = labelAdapter.relativeSize;

			transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
			if(nameBackground != null)
			{
				// Text taller than 70 when scaled (height plus 80 above 150) is moved down by half
				// of its excess over 66: a scaled height of 100 moves it by (100 - 66) / 2 = 17.
				if(labelAdapter.transform.localScale.y * textSize.y + 80 > 150)
				{
					float positionOffset = textSize.y * labelAdapter.transform.localScale.y;
					positionOffset -= 150 - 84;
					positionOffset /= 2;
					labelAdapter.transform.localPosition -= new Vector3(0, positionOffset, 0);

				}

				// The background's scale is used as its size: text plus 70 wide and plus 80 tall,
				// with a minimum of 550 by 150.
				background.transform.localScale = new Vector3(Mathf.Max(labelAdapter.transform.localScale.x * textSize.x + 70, 550), Mathf.Max(labelAdapter.transform.localScale.y * textSize.y + 80, 150), background.transform.localScale.z);
			}
			else
			{
				// Without a name background there is no minimum size, and the vertical padding is
				// 60.
				background.transform.localScale = new Vector3(labelAdapter.transform.localScale.x * textSize.x + 70, labelAdapter.transform.localScale.y * textSize.y + 60, background.transform.localScale.z);
			}
            
        }

        public void InitTooltip(Vector2 position, string text, global::Telreto.FxR.GUI.TooltipEntityMetadata.ArrowDirection direction, Vector2 arrowPosition)
        {
            InitTooltip(position, text);
            // The rotation is 90 degrees per enum step about z, so BOTTOM stays as it is, RIGHT
            // turns 90, TOP 180 and LEFT 270; Rotate adds to the current rotation.
            arrow.transform.Rotate(new Vector3(0, 0, 90 * ((int)direction)));

            // The arrow sits half the background scale from the centre on the chosen side, pulled
            // inwards by 7 vertically or 10 horizontally, plus arrowPosition; e.g. BOTTOM with a
            // height of 150 and arrowPosition (0, 0) gives y = -75 + 7 = -68.
            switch (direction)
            {
                case global::Telreto.FxR.GUI.TooltipEntityMetadata.ArrowDirection.BOTTOM:
                    arrow.transform.localPosition = new Vector3(arrowPosition.x, -1 * (float)background.transform.localScale.y / 2 + arrowPosition.y + 7, arrow.transform.localPosition.z);
                    break;

                case global::Telreto.FxR.GUI.TooltipEntityMetadata.ArrowDirection.LEFT:
                    arrow.transform.localPosition = new Vector3(arrowPosition.x + -1 * (float)background.transform.localScale.x / 2 + 10, arrowPosition.y, arrow.transform.localPosition.z);
                    break;

                case global::Telreto.FxR.GUI.TooltipEntityMetadata.ArrowDirection.TOP:
                    arrow.transform.localPosition = new Vector3(arrowPosition.x, 1 * (float)background.transform.localScale.y / 2 + arrowPosition.y - 7, arrow.transform.localPosition.z);
                    break;

                case global::Telreto.FxR.GUI.TooltipEntityMetadata.ArrowDirection.RIGHT:
                    arrow.transform.localPosition = new Vector3(arrowPosition.x + 1 * (float)background.transform.localScale.x / 2 - 10, arrowPosition.y, arrow.transform.localPosition.z);
                    break;

                default:
                    break;
            }
        }

        public void SetPortrait(string skinName, bool isLeft)
        {
            if(isLeft)
            {
                // Only the left side is handled. The last three characters of the skin name are
                // parsed as a hero number and must be digits; the int round trip drops leading
                // zeros, so a skin ending in 007 looks up Hero.Hero_7.Name.
                leftPotrait.mainTexture = ResourceManager.Instance.LoadThumbResource(skinName + "_HD");
				string heroNumber = skinName.Substring(skinName.Length - 3);
				heroNumber = int.Parse(heroNumber).ToString();

				if(nameLabelAdapter != null)
				{
					nameLabelAdapter.text = TextManager.Instance["Hero.Hero_" + heroNumber + ".Name"];
				}
            }
        }
    }
}
