/*
 * Shows a shop item by switching a tk2d sprite to the frame found by its name.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class GUIShopItem : MonoBehaviour
	{
		[SerializeField]
		private tk2dSprite spriteToUse;

		public void ShowItem(int amount, string resourceName)
		{
			spriteToUse.spriteId = spriteToUse.GetSpriteIdByName(resourceName);
		}
	}
}
