using System;

/// <summary>
/// String - String Pair
/// </summary>
[Serializable]
public class NameStringPair {
    /// <summary>
    /// Table Key
    /// </summary>
    public string name;
    /// <summary>
    /// Table Value
    /// </summary>
    public string value;
}
