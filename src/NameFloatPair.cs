using System;

/// <summary>
/// String - Float Pair
/// </summary>
[Serializable]
public class NameFloatPair {
    /// <summary>
    /// Table Key
    /// </summary>
    public string name;

    /// <summary>
    /// Table Value
    /// </summary>
    public float value;

}
