/*
 * Spawns pooled actors by prefab name, places them at a spawn point chosen by their physics layer,
 * and tests whether actors have crossed the side or bottom dead-zone bounds. Each public method
 * first calls Init, so the layer indices, the prefab list and the bottom bound are resolved even
 * when a caller runs before Start. Instance finds the object by the name Awake gives it and caches
 * the component until OnDestroy clears the cache. SetActorsHeight goes through the pool's
 * transforms and raises actors so that their collider bottom stays at or above a given height.
 */
using UnityEngine;

using System;
using System.Xml.Serialization;
using System.Collections.Generic;

using Telreto.FxR;

public class ObjectController : MonoBehaviour
{
	#region Common

	/// <summary>
	/// Filled on the first Instance lookup and cleared in OnDestroy, so a later scene finds its own
	/// component instead of a destroyed one.
	/// </summary>
	static private ObjectController instance;

	#region specific positions

	public Vector3 heroSpawnPosition;
	public Vector3 enemySpawnPosition;
	public Vector3 propSpawnPosition;
	public Vector3 barrierSpawnPosition;
	public Vector3 boxSpawnPosition;

	#endregion

	#region common layer

	/// <summary>
	/// Resolved by name in Init and compared against a spawned object's layer in AddObjectActor;
	/// LayerMask.NameToLayer returns -1 for an undefined layer name.
	/// </summary>
	private int heroLayer;
	private int enemyLayer;
	private int propLayer;
	private int barrierLayer;
	private int boxLayer;

	#endregion

	bool isInited;

	[SerializeField]
	SpawnPool actorPool;
	ObjectPrefabLinks prefabLink;

	[SerializeField]
	DropItemSpawner dropItemSpawner;

	/// <summary>
	/// An actor left of this value, right of the next one, or below the bottom value counts as
	/// being in a dead zone. The serialized bottom value is replaced in Init.
	/// </summary>
	[SerializeField]
	float leftDeadPositionX = -36f;

	[SerializeField]
	float rightDeadPositionX = 36f;

	[SerializeField]
	float bottomDeadPositionY = -16f;

	#endregion

	#region Floating

	public float BuoyantMiddleHeight = 6.5f;
	public float BuoyantHighHeight = 10f;
	public float BuoyantLowHeight = 3f;

	#endregion

	#region After Life

	/// <summary>
	/// Prefab names that AddObjectActor refuses once at least one revival has been used.
	/// </summary>
	[SerializeField]
	List<string>
		ignoredAfterLife = new List<string> {
	 
	};

	#endregion

	private void Awake ()
	{
		// Renaming the object lets Instance locate it with GameObject.Find.
		gameObject.name = lookupName;
	}

	private void OnDestroy ()
	{
		instance = null;
	}

	protected static string lookupName = "ObjectController";

	public static ObjectController Instance {
		get {
			if (instance == null) {
				GameObject obj = GameObject.Find (lookupName);
				if (obj == null) {
					return null;
				} else {
					instance = obj.GetComponent<ObjectController> ();
					return instance;
				}
			} else {
				return instance;
			}
		}
	}

	public float LeftDeadPositionX {
		get{ return leftDeadPositionX; }
	}

	public float RightDeadPositionX {
		get{ return rightDeadPositionX; }
	}

	public float BottomDeadPositionY {
		get{ return bottomDeadPositionY; }
	}

	public DropItemSpawner DropItemSpawner {
		get{ return dropItemSpawner; }
	}

	public SpawnPool ActorPool {
		get{ return actorPool; }
	}

	private void Start ()
	{
		Init ();
	}

	private void Init ()
	{
		if (isInited)
			return;

		isInited = true;

		// The bottom bound follows the abyss height: the default of -300 gives -295.
		bottomDeadPositionY = PhysicsController.Instance.AbyssHeight + 5;
		prefabLink = GetComponent<ObjectPrefabLinks> ();

		heroLayer = LayerMask.NameToLayer ("Hero");
		enemyLayer = LayerMask.NameToLayer ("Enemy");
		propLayer = LayerMask.NameToLayer ("Item");
		barrierLayer = LayerMask.NameToLayer ("Barrier");
		boxLayer = LayerMask.NameToLayer ("Box");
	}

	public ObjectActor AddObjectActor (string nameToLoad)
	{
		Init ();

		// After a revival, listed names spawn nothing and the caller gets null.
		if ((ScoreController.Instance.ScoreModel.RevivalUse > 0) && 
			(ignoredAfterLife.Contains (nameToLoad) == true)) {
			return null;
		}

		// List.Find returns the first entry whose name matches, so with duplicate names the
		// earlier entry wins.
		NamePrefabPair namePrefabPair = prefabLink.prefabsList.Find (
			delegate(NamePrefabPair nameLink) {
			return (nameLink.name == nameToLoad);
		});
	
		if (namePrefabPair != null) {

			Transform prefabFound = namePrefabPair.prefab;

			if (prefabFound != null) {

				Transform spawned = actorPool.Spawn (prefabFound);

				if (spawned == null)
					return null;
			
				// Starts at the pool's position; an object whose layer matches none of the five
				// below keeps this position.
				spawned.position = actorPool.transform.position;

				// ** Set Position **
				if (spawned.gameObject.layer == enemyLayer) {
					spawned.localPosition = enemySpawnPosition;				
				} else if (spawned.gameObject.layer == propLayer) {
					spawned.localPosition = propSpawnPosition;
				} else if (spawned.gameObject.layer == barrierLayer) {
					spawned.localPosition = barrierSpawnPosition;
				} else if (spawned.gameObject.layer == heroLayer) {
					spawned.localPosition = heroSpawnPosition;
				} else if (spawned.gameObject.layer == boxLayer) {
					spawned.localPosition = boxSpawnPosition;
				}
			
				if (spawned != null) {
					// The actor component may be on a child, and the result is null if the spawned
					// hierarchy has none.
					ObjectActor actor = spawned.GetComponentInChildren<ObjectActor> ();
					return actor;
				}
			}
		}
		return null;
	}

	public bool ReachedYDeadZone (ObjectActor actor)
	{
		Init ();
	
		if (actor != null) {

			if (actor.IsDying == true)
				return false;

			// Strict comparison: with a bound of -295, y = -295 is still alive and y = -295.1 is
			// dead.
			if (actor.transform.position.y < bottomDeadPositionY) {
				return true;
			}
		}

		return false;
	}

	public bool ReachedXDeadZone (ObjectActor actor)
	{
		Init ();

		if (actor != null) {

			if (actor.IsDying == true)
				return false;

			// Both checks are strict, so with the defaults x = 36 exactly is not dead but 36.01
			// is.
			if (actor.transform.position.x < leftDeadPositionX) {
				return true;
			} else if (actor.transform.position.x > rightDeadPositionX) {
				return true;
			}
		}

		return false;
	}

	public void RemoveObjectActor (ObjectActor actor)
	{
		Init ();

		if (actor != null) {
			actorPool.Despawn (actor.transform);
		}
	}

	public void SetActorsHeight (float inputY)
	{
		Init ();

		foreach (Transform child in actorPool) {

			float origin_y = child.transform.position.y;
			float left_down_y = 0.0f;

			if (child.collider != null) {
				// Distance from the pivot down to the collider's lowest point: pivot y 2 with
				// bounds.min.y 1.5 gives 0.5, so limitY puts the collider bottom exactly at
				// inputY.
				left_down_y += child.transform.position.y - child.collider.bounds.min.y;
			}

			float limitY = inputY + left_down_y;

			ObjectPhysics objPhy = child.GetComponent<ObjectPhysics> ();

			// Actors without physics, or ones on a wall, keep their height.
			if (objPhy == null || objPhy.IsOnWall) {
				continue;
			} else if (objPhy.IsBuoyant) {
				// Buoyant actors are always moved, up or down, to the middle height above the
				// limit.
				child.transform.position = new Vector3 (child.transform.position.x, 
					limitY + BuoyantMiddleHeight, 
					child.transform.position.z);
			} else {
				// Max only raises grounded actors: one already above limitY stays where it is.
				child.transform.position = new Vector3 (child.transform.position.x,
					Mathf.Max (child.transform.position.y, limitY),
					child.transform.position.z);
			}
		}

	}
}
