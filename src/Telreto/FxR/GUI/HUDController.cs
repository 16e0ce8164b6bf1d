using UnityEngine;

namespace Telreto.FxR.GUI
{
	/// <summary>
	/// In-game HUD: pops texts (damage, pickups, kills) above an object from the HUDText prefab, and
	/// holds the colour sets the callers pick from.
	/// </summary>
	public class HUDController : MonoBehaviour
	{
		private static HUDController instance;
		protected static string lookupName = "HUDController";

		[SerializeField]
		private HUDText hudTextPrefab;
		/// <summary>
		/// Optional: HUD texts are spawned from and returned to this pool; without one they are
		/// instantiated and destroyed.
		/// </summary>
		[SerializeField]
		private SpawnPool hudPool;

		public float outlineWidth = 1f;
		public Vector3 shadowVector = new Vector3(0f, -2f, 0f);

		public Color baseColorTop = Color.white;
		public Color baseColorBottom = Color.white;
		public Color baseColorShadow = Color.black;

		public Color ignoredColorTop = Color.white;
		public Color ignoredColorBottom = Color.white;
		public Color ignoredColorOutline = Color.black;
		public Color ignoredColorShadow = Color.black;

		public Color magnetColorTop = Color.white;
		public Color magnetColorBottom = Color.white;
		public Color magnetColorOutline = Color.black;
		public Color magnetColorShadow = Color.black;

		public Color berserkColorTop = Color.white;
		public Color berserkColorBottom = Color.white;
		public Color berserkColorOutline = Color.black;
		public Color berserkColorShadow = Color.black;

		public Color resurrectColorTop = Color.white;
		public Color resurrectColorBottom = Color.white;
		public Color resurrectColorOutline = Color.black;
		public Color resurrectColorShadow = Color.black;

		public Color attackRaiseColorTop = Color.white;
		public Color attackRaiseColorBottom = Color.white;
		public Color attackRaiseColorOutline = Color.black;
		public Color attackRaiseColorShadow = Color.black;

		public Color cooltimeDecreaseColorTop = Color.white;
		public Color cooltimeDecreaseColorBottom = Color.white;
		public Color cooltimeDecreaseColorOutline = Color.black;
		public Color cooltimeDecreaseColorShadow = Color.black;

		public Color invisibleColorTop = Color.white;
		public Color invisibleColorBottom = Color.white;
		public Color invisibleColorOutline = Color.black;
		public Color invisibleColorShadow = Color.black;

		public Color timeColorTop = Color.white;
		public Color timeColorBottom = Color.white;
		public Color timeColorOutline = Color.black;
		public Color timeColorShadow = Color.black;

		public Color lightningColorTop = Color.white;
		public Color lightningColorBottom = Color.white;
		public Color lightningColorOutline = Color.black;
		public Color lightningColorShadow = Color.black;

		/// <summary>
		/// The one-kill popup over an enemy uses all four; the one-turn-kill HUD takes its top colour
		/// from here and the rest from the OneTurnKill set.
		/// </summary>
		public Color onekillColorTop = Color.white;
		public Color onekillColorBottom = Color.white;
		public Color onekillColorOutline = Color.black;
		public Color onekillColorShadow = Color.black;

		public Color OneTurnKillColorBottom = Color.white;
		public Color OneTurnKillColorOutline = Color.black;
		public Color OneTurnKillColorShadow = Color.black;

		public Color EvadeColorTop = Color.white;
		public Color EvadeColorBottom = Color.white;
		public Color EvadeColorOutline = Color.black;
		public Color EvadeColorShadow = Color.black;

		public Color changedPositionColorTop = Color.white;
		public Color changedPositionColorBottom = Color.white;
		public Color changedPositionColorOutline = Color.black;
		public Color changedPositionColorShadow = Color.black;

		public Color ruby1ColorTop = Color.white;
		public Color ruby1ColorBottom = Color.white;
		public Color ruby1ColorOutline = Color.black;
		public Color ruby1ColorShadow = Color.black;

		public Color ruby2ColorTop = Color.white;
		public Color ruby2ColorBottom = Color.white;
		public Color ruby2ColorOutline = Color.black;
		public Color ruby2ColorShadow = Color.black;

		public Color ruby3ColorTop = Color.white;
		public Color ruby3ColorBottom = Color.white;
		public Color ruby3ColorOutline = Color.black;
		public Color ruby3ColorShadow = Color.black;

		public Color clashColorTop = Color.white;
		public Color clashColorBottom = Color.white;
		public Color clashColorOutline = Color.black;
		public Color clashColorShadow = Color.black;

		public Color criticalColorTop = Color.white;
		public Color criticalColorBottom = Color.white;
		public Color criticalColorOutline = Color.black;
		public Color criticalColorShadow = Color.black;

		public Color hpChangeColorTop = Color.white;
		public Color hpChangeColorBottom = Color.white;
		public Color hpChangeColorOutline = Color.black;
		public Color hpChangeColorShadow = Color.black;

		public static HUDController Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject targetObject = GameObject.Find(lookupName);

					if (targetObject == null) return null;

					instance = targetObject.GetComponent<HUDController>();
				}
				return instance;
			}
		}

		private void Awake()
		{
			gameObject.name = lookupName;
		}

		private void OnDestroy()
		{
			instance = null;
		}

		/// <summary>
		/// Pops text at offset above target: it rises by moveAmount over duration seconds, and its pop
		/// grows to size times the label's scale. Nothing is shown without a target or a prefab.
		/// </summary>
		public void ShowHUDText(GameObject target, string text, Vector3 offset, float moveAmount, float duration, Color topColor, Color bottomColor, Color outlineColor, Color shadowColor)
		{
			ShowHUDText(target, text, offset, moveAmount, duration, topColor, bottomColor, outlineColor, shadowColor, 1.5f);
		}

		public void ShowHUDText(GameObject target, string text, Vector3 offset, float moveAmount, float duration, Color topColor, Color bottomColor, Color outlineColor, Color shadowColor, float size)
		{
			if (target == null || hudTextPrefab == null)
			{
				return;
			}

			HUDText hud = SpawnHUD();
			hud.targetObject = target;
			hud.ShowText(text, offset, moveAmount, duration, 0f, topColor, bottomColor, outlineColor, shadowColor, size);
		}

		/// <summary>
		/// Takes a shown HUD away: back to the pool when there is one, otherwise destroyed.
		/// </summary>
		public void RemoveHUD(GameObject hud)
		{
			if (hud == null)
			{
				return;
			}

			if (hudPool != null)
			{
				hudPool.Despawn(hud.transform);
			}
			else
			{
				Destroy(hud);
			}
		}

		private HUDText SpawnHUD()
		{
			Transform spawned;
			if (hudPool != null)
			{
				spawned = hudPool.Spawn(hudTextPrefab.transform);
			}
			else
			{
				spawned = Instantiate(hudTextPrefab.transform) as Transform;
				spawned.parent = transform;
			}
			return spawned.GetComponent<HUDText>();
		}
	}
}
