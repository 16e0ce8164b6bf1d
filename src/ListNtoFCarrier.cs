/*
 * Serializable record pairing a name with a NameFloatPair list.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ListNtoFCarrier {
	public string name;
	/// <summary>
	/// Starts as an empty list, not null, on construction.
	/// </summary>
	public List<NameFloatPair> value = new List<NameFloatPair>();
}
