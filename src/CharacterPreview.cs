/*
 * Sets up one preview character on start by initializing the slot model's actor and weapon models,
 * showing the SlotToActor picked by the preview type, applying the model to it and playing the
 * named clip.
 */
using UnityEngine;
using System.Collections.Generic;
using Telreto.FxR;
using Telreto.FxR.Util;

public class CharacterPreview : MonoBehaviour {
    public enum CharacterPreviewType
    {
        HERO, CHAMPION, MINION, MULTI, SLIME
    }

    public List<SlotToActor> slotToActors;
    public SlotModel slotModelToUse;
    public CharacterPreviewType type;
    public string motionTouse = "Idel_1";
    public void Start()
    {
        slotModelToUse.ActorModel.Init(null);
        slotModelToUse.WeaponModel.Init(null);

        // The enum value is used as a list index, so slotToActors needs one entry per type in
        // declaration order, HERO at 0 through SLIME at 4.
        slotToActors[(int)type].gameObject.SetActive(true);
        slotToActors[(int)type].ApplyModelInfo(slotModelToUse);
        slotToActors[(int)type].GetComponentInChildren<ObjectBoneSystem>().PlayClip(motionTouse);
    }
}
