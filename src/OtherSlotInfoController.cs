/*
 * Fills a slot listing popup. Init caches the view and starts a coroutine. One frame later, that
 * coroutine writes the title fields from the metadata and then walks slot numbers 0 to
 * SlotCountMax minus one. A slot with an entry in OtherSlotInfoStorage gets that data through its
 * serialized per-slot child controller. A slot without one has that child hidden and is marked
 * empty on the view.
 */
using Telreto.FxR;
using Telreto.FxR.GUI;
using System.Collections;
using UnityEngine;

public class OtherSlotInfoController : PopupController
{
    private OtherSlotInfoView otherSlotInfoView;

    [SerializeField]
    private OtherCharacterInfoController[] otherCharacterInfoController;

    /// <summary>
    /// 이 Entity Controller 를 초기화합니다.
    /// </summary>
    public override void Init(EntityMetaData metaData)
    {
        base.Init(metaData);

        otherSlotInfoView = view as OtherSlotInfoView;

        StartCoroutine(SetSlotInfoView(metaData));
    }

    private IEnumerator SetSlotInfoView(EntityMetaData metaData)
    {
        // Yielding a plain value such as 1 makes Unity resume the coroutine on the next frame, so
        // the view is filled one frame after Init.
        yield return 1;

        otherSlotInfoView.SetTitleInfo(metaData["Ranking"].ToString()
                                       , metaData["UserId"].ToString()
                                       , metaData["Score"].ToString()
                                       , metaData["TypicalModel"].ToString());

        // otherCharacterInfoController is indexed by slot number, so it must hold at least
        // SlotCountMax entries. Otherwise the loop throws IndexOutOfRangeException.
        for (int i = 0; i < ModelManager.Instance.OtherSlotInfoStorage.SlotCountMax; ++i)
        {
            // Find returns the first entry whose SlotNum equals i, or null if there is none. If
            // two entries share a slot number, only the first is used.
            OtherSlotDataContainer otherSlotDataContainer = ModelManager.Instance.OtherSlotInfoStorage.OtherSlotDatas.Find(param => param.SlotNum == i);

            if (otherSlotDataContainer != null)
            {
                otherCharacterInfoController[i].SetInfo(otherSlotDataContainer, otherSlotInfoView.RankColor);
            }
            else
            {
                otherCharacterInfoController[i].gameObject.SetActive(false);
                otherSlotInfoView.SetVisibleEmpty(i);
            }
        }
    }

    /// <summary>
    /// 이 Entity Controller 를 파괴합니다.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void OnCancelPressed()
    {
        base.OnCancelPressed();
    }
}
