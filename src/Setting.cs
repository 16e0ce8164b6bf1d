/*
 * Holds named setting carriers that are filled in the inspector and serves them by name from one
 * component in the scene. Instance finds that component lazily by the object name that Awake
 * assigns, and OnDestroy clears the cache. The first lookup call runs Init once. Init sets up the
 * hero effect and copies each list into a dictionary keyed by carrier name. Lists edited after
 * that first call are not indexed again, and a lookup for an unknown name returns null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable so that Unity can show and save these carriers inside the controller's inspector
/// lists.
/// </summary>
[System.Serializable]
public class FloatCarrier
{
    public string name;
    public float value;
}

[System.Serializable]
public class ListVector2Carrier
{
    public string name;
    public List<Vector2> value;
}

public class SettingController : MonoBehaviour
{
    /// <summary>
    /// This must be the same name that Awake gives the host object, because Instance searches the
    /// scene by this name.
    /// </summary>
    protected static string lookupName = "SettingController";
    private static SettingController instance;
    private bool isInited;

    public static SettingController Instance
    {
        get
        {
            // On a cache miss the scene is searched by name. If nothing is found, it logs and
            // returns null, and the next access searches again.
            if (instance == null)
            {
                GameObject found = GameObject.Find(lookupName);

                if (found != null)
                {
                    instance = found.GetComponent<SettingController>();
                }

                if (instance == null)
                {
                    Debug.Log("Couldn't find GameObject: " + lookupName);
                }

                return instance;
            }

            return instance;
        }
    }

    /// <summary>
    /// An Instance access that runs before this Awake will not find the object under this name.
    /// </summary>
    private void Awake()
    {
        this.gameObject.name = lookupName;
    }

    private void OnDestroy()
    {
        // Dropping the static reference makes the next Instance access search the scene again
        // instead of returning this destroyed component.
        instance = null;
    }

    [SerializeField]
    private List<ListNtoFCarrier> listListNtoFCarrier = new List<ListNtoFCarrier>();

    public List<ListNtoFCarrier> ListListNtoFCarrier
    {
        get
        {
            return listListNtoFCarrier;
        }
    }

    /// <summary>
    /// Filled only by Init, so it stays empty until one of the Get methods is first called.
    /// </summary>
    private Dictionary<string, ListNtoFCarrier> dictionaryListNtoFCarrier = new Dictionary<string, ListNtoFCarrier>();

    [SerializeField]
    private List<ListVector2Carrier> listListVector2Carrier = new List<ListVector2Carrier>();

    private Dictionary<string, ListVector2Carrier> dictionaryListVector2Carrier = new Dictionary<string, ListVector2Carrier>();

    [SerializeField]
    private List<BoolCarrier> listBoolCarrier = new List<BoolCarrier>();

    public List<BoolCarrier> ListBoolCarrier
    {
        get
        {
            return listBoolCarrier;
        }
    }

    private Dictionary<string, BoolCarrier> dictionaryBoolCarrier = new Dictionary<string, BoolCarrier>();

    [SerializeField]
    private List<FloatCarrier> listFloatCarrier = new List<FloatCarrier>();

    public List<FloatCarrier> ListFloatCarrier
    {
        get
        {
            return listFloatCarrier;
        }
    }

    private Dictionary<string, FloatCarrier> dictionaryFloatCarrier = new Dictionary<string, FloatCarrier>();

    /// <summary>
    /// The guard makes the hero effect setup and the indexing happen once per component, however
    /// many lookups follow.
    /// </summary>
    private void Init()
    {
        if (isInited)
        {
            return;
        }

        isInited = true;
        HeroController.Instance.HeroEffect.Init();

        foreach (ListNtoFCarrier tempCarrier in listListNtoFCarrier)
        {
            // When names repeat, the first carrier in list order is kept and later ones are
            // skipped without notice.
            if (!dictionaryListNtoFCarrier.ContainsKey(tempCarrier.name))
            {
                dictionaryListNtoFCarrier.Add(tempCarrier.name, tempCarrier);
            }
        }

        foreach (ListVector2Carrier tempCarrier in listListVector2Carrier)
        {
            if (!dictionaryListVector2Carrier.ContainsKey(tempCarrier.name))
            {
                dictionaryListVector2Carrier.Add(tempCarrier.name, tempCarrier);
            }
        }

        foreach (BoolCarrier tempCarrier in listBoolCarrier)
        {
            if (!dictionaryBoolCarrier.ContainsKey(tempCarrier.name))
            {
                dictionaryBoolCarrier.Add(tempCarrier.name, tempCarrier);
            }
        }

        foreach (FloatCarrier tempCarrier in listFloatCarrier)
        {
            if (!dictionaryFloatCarrier.ContainsKey(tempCarrier.name))
            {
                dictionaryFloatCarrier.Add(tempCarrier.name, tempCarrier);
            }
        }
    }

    /// <summary>
    /// Each getter calls Init first, so the indexes are built on demand. For example, asking for a
    /// name that is not in listListNtoFCarrier gives null, not an exception.
    /// </summary>
    public ListNtoFCarrier GetNtoFCarrierWithName(string name)
    {
        Init();

        if (!dictionaryListNtoFCarrier.ContainsKey(name))
        {
            return null;
        }

        return dictionaryListNtoFCarrier[name];
    }

    public ListVector2Carrier GetListVector2CarrierWithName(string name)
    {
        Init();

        if (!dictionaryListVector2Carrier.ContainsKey(name))
        {
            return null;
        }

        return dictionaryListVector2Carrier[name];
    }

    public BoolCarrier GetBoolCarrierWithName(string name)
    {
        Init();

        if (!dictionaryBoolCarrier.ContainsKey(name))
        {
            return null;
        }

        return dictionaryBoolCarrier[name];
    }

    public FloatCarrier GetFloatCarrierWithName(string name)
    {
        Init();

        if (!dictionaryFloatCarrier.ContainsKey(name))
        {
            return null;
        }

        return dictionaryFloatCarrier[name];
    }
}
