/*
 * Spawns hero, weapon and shop-item prefabs as children of this panel, then places, scales and
 * later destroys them. Each Show method can first clear its kind of child. It then instantiates a
 * prefab loaded through ResourceManager, applies the model data, parents the object here, sets its
 * position and z, scales it and, for heroes and weapons, turns on a GUIAura. Spawned objects are
 * appended to gameObjectList, which SwapHero reorders by index, and heroes are also tracked in
 * ActorsOnView so they can be found by model. Hide methods switch the aura off, then destroy the
 * object either at once or at frame end (the ForOnDestroy variants).
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using EasyMotion2D;

namespace Telreto.FxR.GUI
{
	public class ActorWeaponPanel: MonoBehaviour{
		[SerializeField]
		UIRoot rootToCheck;

		/// <summary>
		/// Last sender passed to TemporaryVisibility; only this sender can make the children
		/// visible again.
		/// </summary>
		GameObject recentSender;

		/// <summary>
		/// Returns the live list, not a copy; its order is spawn order until SwapHero exchanges
		/// neighbours.
		/// </summary>
		public List<GameObject> GameObjectList
		{
			get
			{
				return gameObjectList;
			}
		}

		/// <summary>
		/// Heroes spawned by ShowHero, searched by model in HideHero(SlotModel).
		/// </summary>
		List<SlotToActor> ActorsOnView = new List<SlotToActor>();
		List<GameObject> gameObjectList = new List<GameObject>();
		Transform guiActorHero;

		/// <summary>
		/// Reference height: hero scale is multiplied by this value over rootToCheck.manualHeight.
		/// </summary>
		[SerializeField]
		float defaultValueHeight = 640f;

		/// <summary>
		/// Loads the hero prefab up front; ShowHero repeats the load if it is still null.
		/// </summary>
		void Awake()
		{
			if(guiActorHero == null)
			{
				guiActorHero = ResourceManager.Instance.LoadGUIResource("OutGame/Page/Common/GUIHero");
			}
		}

		/// <summary>
		/// Hiding (false) always runs and remembers the sender, while showing (true) runs only for
		/// the sender that last hid, so a show before any hide does nothing. It toggles the
		/// EasyMotion2D sprites and the particle and mesh renderers of all children.
		/// </summary>
		public void TemporaryVisibility(GameObject sender, bool valueToSet)
		{
			if(valueToSet && !sender.Equals(recentSender))
			{
				return;
			}

			recentSender = sender;

			foreach(EasyMotion2D.SpriteRenderer renderer in GetComponentsInChildren<EasyMotion2D.SpriteRenderer>())
			{
				renderer.visible = valueToSet;
				renderer.renderer.enabled = valueToSet;
			}

			foreach(ParticleRenderer renderer in GetComponentsInChildren<ParticleRenderer>())
			{
				renderer.enabled = valueToSet;
			}

			foreach(MeshRenderer renderer in GetComponentsInChildren<MeshRenderer>())
			{
				renderer.enabled = valueToSet;
			}
		}

		/// <summary>
		/// Searches the whole subtree of the target; objects without a GUIAura get no aura.
		/// </summary>
		void ShowAura(Transform targetTransform, string rank)
		{
			GUIAura aura = targetTransform.gameObject.GetComponentInChildren<GUIAura>();
			if(aura != null)
			{
				aura.ShowAura(targetTransform, true, rank);
			}
		}

		void HideAura(Transform targetTransform)
		{
			GUIAura aura = targetTransform.gameObject.GetComponentInChildren<GUIAura>();
			if(aura != null)
			{
				aura.ShowAura(targetTransform, false, null);
			}
		}

		/// <summary>
		/// The two shorter overloads call the full one with shouldHidePrevious true and useGlobal
		/// false.
		/// </summary>
		public SlotToActor ShowHero(SlotModel heroSlot, Vector3 heroPosition, float size, int zValue)
		{
			return ShowHero(heroSlot, heroPosition, size, zValue, true);
		}
		
		public SlotToActor ShowHero(SlotModel heroSlot, Vector3 heroPosition, float size, int zValue,
		                            bool shouldHidePrevious)
		{
			return ShowHero(heroSlot, heroPosition, size, zValue, shouldHidePrevious, false);
		}
		
		public SlotToActor ShowHero(SlotModel heroSlot, Vector3 heroPosition, float size, int zValue, bool shouldHidePrevious, bool useGlobal)
		{
			// The clear runs before the null check, so a null slot still removes the heroes
			// already shown.
			if(shouldHidePrevious)
			{
				HideHero();
			}

			if( heroSlot == null || heroSlot.ActorModel == null)
			{
				return null;
			}

			if(guiActorHero == null)
			{
				guiActorHero = ResourceManager.Instance.LoadGUIResource("OutGame/Page/Common/GUIHero");
			}

			Transform heroTransform = Instantiate(guiActorHero) as Transform;
			SlotToActor heroSlotObject =  heroTransform.GetComponent<SlotToActor>();

			if(heroSlotObject != null)
			{
				heroSlotObject.ApplyModelInfo(heroSlot);
				ActorsOnView.Add(heroSlotObject);
			}

			// Parenting comes first so that a later localPosition is measured relative to this
			// panel.
			heroSlotObject.transform.parent = transform;
			// When useGlobal is true, heroPosition is read as a world position; otherwise it is
			// local to this panel.
			if(useGlobal)
			{
				heroSlotObject.transform.position = heroPosition;
			}
			else
			{
				heroSlotObject.transform.localPosition = heroPosition;
			}

			// Whatever z the position carried is replaced by zValue in local space.
			heroSlotObject.transform.localPosition = new Vector3(heroSlotObject.transform.localPosition.x, heroSlotObject.transform.localPosition.y, (float)zValue);
			// Example: size 1, defaultValueHeight 640 and manualHeight 1280 multiply the prefab's
			// own scale by 0.5.
			heroSlotObject.transform.localScale *= size * defaultValueHeight / rootToCheck.manualHeight;

			ShowAura(heroTransform, heroSlot.ActorModel.Rank);
			gameObjectList.Add(heroTransform.gameObject);

			return heroSlotObject;
		}

		/// <summary>
		/// TelretoSwap animates the object at clickedHero and the next one; then their list slots
		/// are exchanged so indices follow the new layout. When clickedHero is the last index,
		/// nothing happens.
		/// </summary>
		public void SwapHero(int clickedHero, float duration, float delay, int loop, LoopType looptype, EaseType easytype)
		{
			if(clickedHero + 1 >= gameObjectList.Count)
			{
				return;
			}

			TelretoSwap.Swap(gameObjectList[clickedHero].transform, gameObjectList[clickedHero + 1].transform, duration, delay, loop, looptype, easytype);
			GameObject tmp = gameObjectList[clickedHero];
			gameObjectList[clickedHero] = gameObjectList[clickedHero + 1];
			gameObjectList[clickedHero + 1] = tmp;
		}

		/// <summary>
		/// Destroys at once every child that has an ObjectActor, then empties ActorsOnView;
		/// DestroyGameObjectImmediate also drops each object from gameObjectList.
		/// </summary>
		public void HideHero()
		{
			foreach(ObjectActor targetHero in GetComponentsInChildren<ObjectActor>())
			{
				HideAura(targetHero.transform);
				DestroyGameObjectImmediate(targetHero.gameObject);
			}

			ActorsOnView.Clear();
		}

		/// <summary>
		/// Scans ActorsOnView from the newest entry and removes only the first hero whose
		/// ActorModel equals the target's; other heroes with the same model stay. Destruction is
		/// deferred to frame end.
		/// </summary>
		public void HideHero(SlotModel target)
		{
			SlotToActor DestroyTarget = null;

			for(int i = ActorsOnView.Count-1; i >= 0 ; i--)
			{
				if(ActorsOnView[i].SlotModelToUse.ActorModel.Equals(target.ActorModel))
				{
					if( ActorsOnView[i] != null)
					{
						HideAura(ActorsOnView[i].transform);
						DestroyGameObject(ActorsOnView[i].gameObject);
						DestroyTarget = ActorsOnView[i];
					}
					break;
				}
			}

			if(DestroyTarget != null)
			{
				ActorsOnView.Remove(DestroyTarget);
			}
		}

		/// <summary>
		/// A null target is ignored; otherwise the hero is destroyed at once and dropped from both
		/// lists.
		/// </summary>
		public void HideHero(SlotToActor target)
		{
			if(target != null)
			{
				HideAura(target.transform);
				DestroyGameObjectImmediate(target.gameObject);
				ActorsOnView.Remove(target);
			}
		}

		/// <summary>
		/// Same as HideHero() but with deferred Destroy, so the objects stay in the hierarchy until
		/// the frame ends.
		/// </summary>
		public void HideHeroForOnDestroy()
		{
			foreach(ObjectActor targetHero in GetComponentsInChildren<ObjectActor>())
			{
				HideAura(targetHero.transform);
				DestroyGameObject(targetHero.gameObject);
			}
			
			ActorsOnView.Clear();
		}

		public void HideHeroForOnDestroy(SlotModel target)
		{
			HideHero(target);
		}

		public void HideHeroForOnDestroy(SlotToActor target)
		{
			HideAura(target.transform);
			DestroyGameObject(target.gameObject);
			
			ActorsOnView.Remove(target);
		}

		/// <summary>
		/// Defaults match ShowHero: clear previous weapons and position locally.
		/// </summary>
		public GUIWeapon ShowWeapon(WeaponModel weapon, Vector3 weaponPosition, float size, int zValue, bool shouldHidePrevious = true, bool useGlobal = false)
		{
			if(shouldHidePrevious)
			{
				HideWeapon();
			}

			if(weapon != null)
			{
				// The weapon prefab is loaded on every call, unlike the hero prefab, which is kept
				// in guiActorHero.
				Transform weaponTransform = ResourceManager.Instance.LoadGUIResource("OutGame/Page/Common/GUIWeapon");

				Transform spawnedtransform = Instantiate(weaponTransform) as Transform;
				GUIWeapon weaponSlotObject =  spawnedtransform.GetComponent<GUIWeapon>();

				if(weaponSlotObject != null)
				{
					weaponSlotObject.ShowWeapon(weapon.keyImageValue);

					// A keyImageIndex of 1 turns the weapon image 180 degrees; any other value
					// leaves it unrotated.
					if(weapon.keyImageIndex == 1)
					{
						weaponSlotObject.SetRotation(180f);
					}
					else
					{
						weaponSlotObject.SetRotation(0f);
					}
				}

				weaponSlotObject.transform.parent = transform;

				if(useGlobal)
				{
					weaponSlotObject.transform.position = weaponPosition;
				}
				else
				{
					weaponSlotObject.transform.localPosition = weaponPosition;
				}

				weaponSlotObject.transform.localPosition = new Vector3(weaponSlotObject.transform.localPosition.x, weaponSlotObject.transform.localPosition.y, (float)zValue);
				// Weapons are scaled by size alone, without the height ratio used for heroes.
				weaponSlotObject.transform.localScale *= size;

				ShowAura(weaponSlotObject.transform, weapon.Rank);
				gameObjectList.Add(spawnedtransform.gameObject);

				return weaponSlotObject;
			}

			return null;
		}

		/// <summary>
		/// Destroys every GUIWeapon child at once, then empties the whole gameObjectList, including
		/// entries from ShowHero and ShowShopItem.
		/// </summary>
		public void HideWeapon()
		{
			foreach(GUIWeapon target in GetComponentsInChildren<GUIWeapon>())
			{
				HideAura(target.transform);
				DestroyGameObjectImmediate(target.gameObject);
			}

			gameObjectList.Clear();
		}

		public void HideWeapon(GUIWeapon target)
		{
			HideAura(target.transform);
			gameObjectList.Remove(target.gameObject);
			DestroyGameObjectImmediate(target.gameObject);
		}

		public void HideWeaponForOnDestroy()
		{
			foreach(GUIWeapon target in GetComponentsInChildren<GUIWeapon>())
			{
				HideAura(target.transform);
				DestroyGameObject(target.gameObject);
			}
			
			gameObjectList.Clear();
		}

		public void HideWeaponForOnDestroy(GUIWeapon target)
		{
			HideAura(target.transform);
			DestroyGameObject(target.gameObject);
			gameObjectList.Remove(target.gameObject);
		}

		/// <summary>
		/// Unlike ShowHero and ShowWeapon, zValue comes before size here. A null or empty itemName
		/// skips spawning and returns null, after the optional clear.
		/// </summary>
		public GUIShopItem ShowShopItem(int amount, string itemName, Vector3 itemPosition, int zValue, float size, bool shouldHidePrevious, bool useGlobal)
		{
			if(shouldHidePrevious)
			{
				HideShopItem();
			}

			if(itemName != null && itemName != string.Empty)
			{
				Transform shopItemTransform = ResourceManager.Instance.LoadGUIResource("OutGame/Page/Common/GUIShopItem");
				
				Transform spawnedtransform = Instantiate(shopItemTransform) as Transform;
				GUIShopItem itemSlotObject = spawnedtransform.GetComponent<GUIShopItem>();
				
				if(itemSlotObject != null)
				{
					itemSlotObject.ShowItem(amount, itemName);
				}
				
				itemSlotObject.transform.parent = transform;
				
				if(useGlobal)
				{
					itemSlotObject.transform.position = itemPosition;
				}
				else
				{
					itemSlotObject.transform.localPosition = itemPosition;
				}
				
				itemSlotObject.transform.localPosition = new Vector3(itemSlotObject.transform.localPosition.x, 
				                                                     itemSlotObject.transform.localPosition.y, (float)zValue);
				itemSlotObject.transform.localScale *= size;
				// Shop items get no aura, so their Hide methods skip HideAura.
				gameObjectList.Add(spawnedtransform.gameObject);
				
				return itemSlotObject;
			}
			
			return null;
		}

		public void HideShopItem()
		{
			foreach(GUIShopItem target in GetComponentsInChildren<GUIShopItem>())
			{
				DestroyGameObjectImmediate(target.gameObject);
			}
			
			gameObjectList.Clear();
		}

		public void HideShopItem(GUIShopItem target)
		{
			gameObjectList.Remove(target.gameObject);
			DestroyGameObjectImmediate(target.gameObject);
		}
		
		public void HideShopItemForOnDestroy()
		{
			foreach(GUIShopItem target in GetComponentsInChildren<GUIShopItem>())
			{
				DestroyGameObject(target.gameObject);
			}
			
			gameObjectList.Clear();
		}
		
		public void HideShopItemForOnDestroy(GUIShopItem target)
		{
			gameObjectList.Remove(target.gameObject);
			DestroyGameObject(target.gameObject);
		}

		/// <summary>
		/// Unity destroys the object at the end of the frame, so GetComponentsInChildren still
		/// finds it until then.
		/// </summary>
		void DestroyGameObject(GameObject target)
		{
			gameObjectList.Remove(target);
			Destroy(target);
		}

		/// <summary>
		/// The object is gone immediately, so a search of the children right after no longer sees
		/// it.
		/// </summary>
		void DestroyGameObjectImmediate(GameObject target)
		{
			gameObjectList.Remove(target);
			DestroyImmediate(target);
		}
	}
}
