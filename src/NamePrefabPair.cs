using System;
using UnityEngine;


/// <summary>
/// String - Object Pair
/// </summary>
[Serializable]
public class NamePrefabPair
{
    /// <summary>
    /// Table Key
    /// </summary>
    public string name;
    /// <summary>
    /// Table Value
    /// </summary>
    public Transform prefab;
}
