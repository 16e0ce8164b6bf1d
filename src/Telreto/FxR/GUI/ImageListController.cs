/*
 * Shows textures as a vertical list in a clipped scroll panel that can scroll on its own.
 * SetImageTexture switches the buttons, stores the textures and derives the list width from the
 * root's manual height and the screen aspect. It then makes square cells of that width and sums
 * the scaled image heights; a coroutine applies the list bounds a frame later. GetListItem gives
 * each texture to an ImageItemController. If auto-flow is on, Update moves the panel each frame
 * until a drag or an item press sets isStopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
    public class ImageListController : ListControllerBase2 {
        [SerializeField]
        ImagePopupView imagePopupView;
        [SerializeField]
        UIPanel panel;
        [SerializeField]
        UIDraggablePanelForLazy lazyPanel;
        [SerializeField]
        UIListLazy lazyList;
        [SerializeField]
        List<Texture> textures = new List<Texture>();
        [SerializeField]
        GameObject skipButton, closeButton;
        /// <summary>
        /// Set to true by a drag start or an item press, which stops the auto-flow in Update.
        /// </summary>
        [System.NonSerialized]
        public bool isStopped = false;

        [SerializeField]
        AutoFlow autoFlow;
        /// <summary>
        /// Inspector settings: whether the list scrolls by itself, and how many units per frame.
        /// </summary>
        [System.Serializable]
        class AutoFlow
        {
            [SerializeField]
            bool flowable = false;
            public bool Flowable { get { return flowable; } }

            [SerializeField]
            int flowValue = 0;
            public int FlowValue { get { return flowValue; } }
        }

        public override void Init(EntityMetaData metaData) {
            base.Init(metaData);

            // The drag callback is replaced here and cleared in OnDestroy, so the panel keeps no
            // reference to this controller.
            lazyPanel.onDragStarted = () => {
                isStopped = true;
            };
        }

        protected override void OnDestroy() {
            base.OnDestroy();

            lazyPanel.onDragStarted = null;
        }

        public override int GetListItemCount() {
            return textures.Count;
        }
        public override Transform GetListItem(int idx, Transform recycle) {
            if(recycle == null) {
                recycle = MakeItemToAdd();
            }
            ImageItemController itemController = recycle.GetComponent<ImageItemController>();
            itemController.SetTexture(textures[idx], lazyList);

            return recycle;
        }

        public void SetImageTexture(List<Texture> list) {
            UIRoot root = GetRoot();

            closeButton.SetActive(false);
            skipButton.SetActive(true);
            skipButton.GetComponentInChildren<UILabel2>().text = TextManager.Instance["ImagePopup.Next"];
            imagePopupView.SetImagePopup();

            textures = list;

            float width = 0;
            float height = 0;
            float clippedSize = 0;

            float screenRatio = (float)Screen.width / (float)Screen.height;
            // For example, manualHeight 1280 on a 1080×1920 screen gives ratio 0.5625 and width
            // 720.
            width = root.manualHeight * screenRatio; // 부모의 가로(UIRoot 기준)

            if(textures.Count > 0) {
                // Cells are square at the list width; ImageItemController offsets taller or
                // shorter images within them.
                lazyList.CellSize = new Vector3(width, width, 1f);

                for(int i = 0; i < textures.Count; ++i) {
                    height += textures[i].height * (width / textures[i].width); // 각 아이템들의 높이 총합
                }

                // For example, at width 720, textures 512×1024 and 1024×512 scale to 1440 + 360 =
                // 1800. Two cells span 1440, so clippedSize is −360. It is negative whenever the
                // images add up to more than their cells.
                clippedSize = (textures.Count * lazyList.CellSize.y) - height;    // clip될 영역의 크기

                // The clip area is centred on the panel, one list-width wide and one root-height
                // tall.
                panel.clipRange = new Vector4(0f, 0f, width, root.manualHeight);
            }

            // With no textures, height and clippedSize stay 0 and the bounds are built from the
            // width alone.
            StartCoroutine(SetSomething(width, height, clippedSize));
            UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
        }

        IEnumerator SetSomething(float listWidth, float listHeight, float clippedSize)
        {
            yield return 1f;

            // With width 720, height 1800 and clippedSize −360, the centre is (360, 540, 0.5) and
            // the size is (720, 1800, 1).
            UiList.Bounds = new Bounds(
                        new Vector3(listWidth / 2, listHeight / 2 + clippedSize, 0.5f),
                        new Vector3(listWidth, listHeight, 1f));
            UiList.RefreshAllManualBounds();

            // The overlay button, if present, gets clippedSize as its extra Y offset.
            if(GetComponentInChildren<ImagePopupOverlayButton>() != null) GetComponentInChildren<ImagePopupOverlayButton>().additionalYValue = clippedSize;
        }

        public void Update()
        {
            if(autoFlow.Flowable) {
            // Moves only while the panel's Y is below zero and the user has not stopped it.
            if(lazyPanel.transform.localPosition.y < 0f && isStopped == false) {
                lazyPanel.MoveRelative(new Vector3(0, autoFlow.FlowValue, 0));
                // Restricts the panel after each step so it cannot drift past the list bounds.
                lazyPanel.RestrictWithinBounds(true);
                }
            }
        }

        private UIRoot GetRoot()
        {
            // Found by exact object name; returns null when no such object exists.
            GameObject uiRoot = GameObject.Find("UI Root (2D)");
            if(uiRoot != null)
                return uiRoot.GetComponent<UIRoot>();

            return null;
        }
    }
}
