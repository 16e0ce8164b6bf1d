using System;

/// <summary>
/// String - Integer Pair
/// </summary>
[Serializable]
public class NameIntPair {
    /// <summary>
    /// Table Key
    /// </summary>
    public string name;
    /// <summary>
    /// Table Value
    /// </summary>
    public int value;
}
