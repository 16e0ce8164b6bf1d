/*
 * An empty MonoBehaviour that declares no fields or methods and so adds no behavior.
 */
using UnityEngine;

public class AppStoreMarketBinding : MonoBehaviour {
}
