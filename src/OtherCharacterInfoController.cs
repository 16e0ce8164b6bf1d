/*
 * Feeds one slot's data container and a rank color list to its view. Init has to run first,
 * because SetInfo uses the OtherCharacterInfoView that Init caches.
 */
using Telreto.FxR.GUI;
using System.Collections.Generic;
using UnityEngine;

public class OtherCharacterInfoController : ControllerBase
{
    private OtherCharacterInfoView otherCharacterInfoView;

    public override void Init(EntityMetaData metaData)
    {
        base.Init(metaData);

        otherCharacterInfoView = view as OtherCharacterInfoView;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void SetInfo(OtherSlotDataContainer otherSlotDataContainer, List<Color> rankColor)
    {
        otherCharacterInfoView.SetViewHeroModel(otherSlotDataContainer, rankColor);
    }
}
