/*
 * Holds an inspector-editable list of NamePrefabPair entries; no behavior.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPrefabLinks : MonoBehaviour {
	public List<NamePrefabPair> prefabsList;
}
