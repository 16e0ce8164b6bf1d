// Stand-in for the NGUI UI kit: HUDCarrier, which gives its object HUDs. When enabled it makes a copy of each HUD
// prefab under hudParent (its own object when unset), aims it at its object and lists it in HUDList; when disabled
// it destroys them.
using System.Collections.Generic;
using UnityEngine;

public class HUDCarrier : MonoBehaviour
{
    [SerializeField] List<HUD> hudPrefabs = new List<HUD>();
    [SerializeField] Transform hudParent;

    readonly List<HUD> huds = new List<HUD>();

    public List<HUD> HUDList
    {
        get { return huds; }
    }

    void OnEnable()
    {
        foreach (HUD prefab in hudPrefabs)
        {
            if (prefab == null) continue;
            HUD hud = (HUD)Instantiate(prefab, hudParent != null ? hudParent : transform);
            hud.targetObject = gameObject;
            huds.Add(hud);
        }
    }

    void OnDisable()
    {
        foreach (HUD hud in huds)
            if (hud != null) Destroy(hud.gameObject);
        huds.Clear();
    }
}
