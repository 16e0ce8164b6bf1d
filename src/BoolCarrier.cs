/*
 * Serializable record pairing a name string with one bool value.
 */
using UnityEngine;

[System.Serializable]
public class BoolCarrier {
	public string name;
	public bool value;
}
