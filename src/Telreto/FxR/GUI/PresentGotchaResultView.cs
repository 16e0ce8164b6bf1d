/*
 * Result popup holding one treasure box. Init sets up its sprites through the atlas-only
 * TreasureBox.Init, with no color set. SetTreasure then shows the box opened as selected with an
 * amount of 0.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class PresentGotchaResultView : PopupView
    {
        [SerializeField] private PresentGotchaView.TreasureBox treasureBox;
        [SerializeField] private UIAtlas commonAtlas;
        [SerializeField] private UIAtlas mainAtlas;

        public override void Init()
        {
            base.Init();
            treasureBox.Init(commonAtlas, mainAtlas);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void SetTreasure(AwardTypeEnum type)
        {
            treasureBox.OpenTreasure(type, 0, true);
        }
    }
}
