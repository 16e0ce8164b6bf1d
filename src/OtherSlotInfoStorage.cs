/*
 * Keeps what another player has equipped in each slot, fed by the API cache. Init subscribes to
 * the "EquipItemInfo" key and builds one reusable container per slot. On each change to that key,
 * every container is passed through its Init and then rewritten from the incoming list. Character
 * entries are also appended to OtherSlotDatas in arrival order, while weapon entries only update
 * their slot's container. OnDestroy unsubscribes when the manager and its cache still exist.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;
using Telreto.FxR.GUI;

public class OtherSlotInfoStorage : StorageBase
{
    /// <summary>
    /// Fixed size and indexed by slot number; created in Init with slotCountMax entries and reused
    /// by every later update rather than rebuilt.
    /// </summary>
    private OtherSlotDataContainer[] OtherSlotDataContainers;

    [SerializeField]
    private int slotCountMax = 3;
    public int SlotCountMax{get{return slotCountMax;}} 
    /// <summary>
    /// Holds references to the same containers as the array, not copies, and lists only slots that
    /// received a character entry in the latest update.
    /// </summary>
    private List<OtherSlotDataContainer> otherSlotDatas = new List<OtherSlotDataContainer>();
    public List<OtherSlotDataContainer> OtherSlotDatas{get{return otherSlotDatas;}}

    public override void Init ()
    {
        Telreto.FxR.Common.MemoryKeyValueCache cache = Telreto.FxR.Api.ApiManager.Instance.Cache;
        cache.Register (OnOtherSlotInfoChanged, new string[]{"EquipItemInfo"});
        
        OtherSlotDataContainers = new OtherSlotDataContainer[slotCountMax];
        for(int i = 0; i < slotCountMax; i ++)
            OtherSlotDataContainers[i] =new OtherSlotDataContainer(i);
    }

    public void OnDestroy()
    {
        Telreto.FxR.Api.ApiManager instance = Telreto.FxR.Api.ApiManager.Instance;

        if (instance != null && instance.Cache != null)
        {
            instance.Cache.Unregister(OnOtherSlotInfoChanged);
        }
    }
    private void OnOtherSlotInfoChanged(Hashtable previous, Hashtable changed)
    {
        // Cleared first so the list reflects only the current payload, then each container goes
        // through its own Init before any field is written.
        otherSlotDatas.Clear();
        
        for(int i = 0; i < OtherSlotDataContainers.Length; i ++)
        {
            OtherSlotDataContainers[i].Init();
            
        }
        
        
        ArrayList userInfoArrayList = changed["EquipItemInfo"] as ArrayList;

        foreach (Hashtable userInfo in userInfoArrayList)
        {
            // SlotNum indexes the container array directly, so it must lie in 0 to slotCountMax -
            // 1; with the default of 3 that means slots 0, 1 and 2.
            int slotNum = Convert.ToInt32(userInfo["SlotNum"]); 
            int Type = Convert.ToInt32( userInfo["Type"]);
            // Any type other than ACTOR is handled as a weapon.
            if(Type == (int)InventoryItemType.ACTOR)
            {
                OtherSlotDataContainers[slotNum].CharacterItemID = userInfo["ItemID"].ToString();
                OtherSlotDataContainers[slotNum].CharacterLevel = userInfo["Level"].ToString();
                // Rank and Grade are written only when present, so a missing value leaves whatever
                // the container held after its Init; Options is always written, as null when
                // absent.
                if(userInfo["Rank"] != null)
                    OtherSlotDataContainers[slotNum].CharacterRank = userInfo["Rank"].ToString();
                if(userInfo["Grade"] != null)
                    OtherSlotDataContainers[slotNum].CharacterReinforceVal = userInfo["Grade"].ToString();
                if(userInfo["Options"] == null)
                    OtherSlotDataContainers[slotNum].CharacterOption = null;
                else
                    OtherSlotDataContainers[slotNum].CharacterOption = userInfo["Options"].ToString();

                // If two character entries share one slot number, the later one overwrites the
                // fields and the same container is added to the list a second time.
                otherSlotDatas.Add(OtherSlotDataContainers[slotNum]);
            }
            else
            {
                OtherSlotDataContainers[slotNum].WeaponItemID = userInfo["ItemID"].ToString();
                OtherSlotDataContainers[slotNum].WeaponLevel = userInfo["Level"].ToString();
                if(userInfo["Rank"] != null)
                    OtherSlotDataContainers[slotNum].WeaponRank = userInfo["Rank"].ToString();
                if(userInfo["Grade"] != null)
                    OtherSlotDataContainers[slotNum].WeaponReinforceVal = userInfo["Grade"].ToString();
                if(userInfo["Options"] == null)
                    OtherSlotDataContainers[slotNum].WeaponOptions = null;
                else
                    OtherSlotDataContainers[slotNum].WeaponOptions = userInfo["Options"].ToString();
            }

        }
    }
}
