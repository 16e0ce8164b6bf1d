/*
 * Holds scene-wide physics settings, a gravity factor and an abyss height, through a name-lookup
 * singleton that is cached until the object is destroyed.
 */
using UnityEngine;

public class PhysicsController : MonoBehaviour
{
	#region Common

	static private PhysicsController instance;

	#region Gravity Power

	[SerializeField]
	float gravityConstant = 210f;

	#endregion

	[SerializeField]
	float abyssHeight = -300f;

	private void Awake ()
	{
		gameObject.name = lookupName;
	}

	private void OnDestroy ()
	{
		instance = null;
	}

	protected static string lookupName = "PhysicsController";

	public static PhysicsController Instance {
		get {
			if (instance == null) {
				GameObject obj = GameObject.Find (lookupName);
				if (obj == null) {
					return null;
				} else {
					instance = obj.GetComponent<PhysicsController> ();
					return instance;
				}
			} else {
				return instance;
			}
		}
	}
    
	public float GravityContant {
		// A downward value scaled by the factor: the default of 210 gives -2058.
		get{ return -9.8f * gravityConstant; }
	}

	public float AbyssHeight {
		// ObjectController places its bottom dead zone 5 units above this height.
		get{ return abyssHeight; }
	}

	#endregion
}
