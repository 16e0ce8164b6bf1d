using UnityEngine;

using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
    public class PresentPointController : PopupController
    {
        public enum PanelType
        {
            Start,
            Gotcha,
        }

        [SerializeField]
        private Transform subpanelParent;

        [SerializeField]
        private Transform startPanel;

        [SerializeField]
        private Transform gotchaPanel;

        /// <summary>
        /// 생성한 subpanel을 가리킴
        /// </summary>
        private Transform thisPanel;

        public void Start()
        {
        }

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            thisPanel = MakePresentPointPanel(PanelType.Start);
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// 패널 생성 함수.
        /// </summary>
        /// <param name="type">생성할 패널의 종류</param>
        private Transform MakePresentPointPanel(PanelType type)
        {
            Transform prefab = null;
            switch (type)
            {
                case PanelType.Start:
                    prefab = startPanel;
                    break;
                case PanelType.Gotcha:
                    prefab = gotchaPanel;
                    break;
            }

            // Make the object where we'll instantiate the panel.
            var newSubpanel = Instantiate(prefab) as Transform;

            // Scale and position are reset after reparenting so the panel sits at the parent's
            // origin at unit size.
            newSubpanel.parent = subpanelParent;
            newSubpanel.transform.localScale = new Vector3(1, 1, 1);
            newSubpanel.transform.localPosition = new Vector3(0, 0, 0);

            // The spawned object may have a ControllerBase in its children; initialize it.
            ControllerBase controller = newSubpanel.GetComponentInChildren<ControllerBase>();
            if (controller != null)
            {
                // With null metadata a PopupController base skips its setup. Subpanel controllers
                // read their data from ModelManager instead.
                controller.Init(null);
            }

            return newSubpanel;
        }

        /// <summary>
        /// 기존에 있던 패널을 파괴하고 새로운 패널을 생성해 패널을 교체함.
        /// </summary>
        /// <param name="type">생성할 패널의 종류</param>
        public Transform ChangePresentPointPanel(PanelType type)
        {
            // DestroyImmediate removes the old panel before the new one is created, so only one
            // subpanel exists at a time.
            DestroyImmediate(thisPanel.gameObject);
            thisPanel = MakePresentPointPanel(type);

            return thisPanel;
        }
    }
}
