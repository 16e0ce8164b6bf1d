/*
 * Declares a serializable record that pairs a name and an AudioSource with two float fields, time
 * and duration. Also defines a component that, on Awake, appends each listed key's TextManager
 * value to resultString and writes the result to an EasyFontTextMesh.
 */
using UnityEngine;
using System.Collections.Generic;
using Telreto.FxR;

[System.Serializable]
public class SoundResourceObject
{
    public string name;
    public AudioSource source;
    public float time;
    public float duration;
}

public class CacheTextForEasyFont : MonoBehaviour
{
    [SerializeField]
    private List<string> cacheTextList;

    [SerializeField]
    private EasyFontTextMesh target;

    [SerializeField]
    private string resultString = "0123456789";

    private void Awake()
    {
        foreach (string cacheText in cacheTextList)
        {
            resultString += TextManager.Instance[cacheText];
        }
        target.Text = resultString;
    }
}
