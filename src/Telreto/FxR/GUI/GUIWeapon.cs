/*
 * Draws a weapon by attaching a named frame from a sprite group to an EasyMotion2D renderer; the
 * renderer can also be rotated.
 */
using System.Linq;
using UnityEngine;
using EasyMotion2D;

namespace Telreto.FxR.GUI
{
	public class GUIWeapon : MonoBehaviour
	{
		[SerializeField]
		private EasyMotion2D.SpriteRenderer spriteRenderer;

		[SerializeField]
		private EasyMotion2D.SpriteGroup spriteGroupToUse;

		public void ShowWeapon(string resourceName)
		{
			// The renderer is cleared first, so a name with no matching frame leaves it empty.
			spriteRenderer.Clear();
			var foundSprite = spriteGroupToUse.frames.FirstOrDefault(n => n.name == resourceName);
			if (foundSprite != null)
			{
				spriteRenderer.AttachSprite(foundSprite);
			}
		}

		public void SetRotation(float degree)
		{
			spriteRenderer.localRotation = degree;
		}
	}
}
