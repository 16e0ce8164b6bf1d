using UnityEngine;
using Telreto.FxR;

/// <summary>
/// HelpPopupView
/// </summary>
public class HelpPopupView : Telreto.FxR.GUI.ViewBase
{
    /// <summary> ラベル </summary>
    [SerializeField] private UILabel2 title;
    /// <summary> ラベル: ヘルプポップアップ </summary>
    [SerializeField] private UILabel2 mainLabel;
    /// <summary> ラベル: キャラクターと武器 </summary>
    [SerializeField] private UILabel2 characterWeaponLabel;
    /// <summary> ラベル: 召喚 </summary>
    [SerializeField] private UILabel2 summonLabel;
    /// <summary> ラベル: 強化 </summary>
    [SerializeField] private UILabel2 reinforceLabel;
    /// <summary> ラベル: スキル </summary>
    [SerializeField] private UILabel2 skillLabel;
    /// <summary> ラベル: アイテム </summary>
    [SerializeField] private UILabel2 gameItemLabel;
    /// <summary> ラベル: 設定 </summary>
    [SerializeField] private UILabel2 settingLabel;
    /// <summary> 画像 </summary>
    [SerializeField] private Texture[] texture;

    /// <summary>
    /// 初期化
    /// </summary>
    public override void Init()
    {
        base.Init();
        // Only title is null-checked. Once it is set, every section label must also be assigned,
        // or the code below throws.
        if(this.title != null)
        {
            this.title.text = TextManager.Instance["TopBar.HelpPop"];
            // Help1 to Help7 map in order to the main, character/weapon, summon, reinforce, skill,
            // item and setting sections.
            this.mainLabel.text = TextManager.Instance["Gotcha.StableLabels.HelpMenuPopup.Help1"];
            this.characterWeaponLabel.text = TextManager.Instance["Gotcha.StableLabels.HelpMenuPopup.Help2"];
            this.summonLabel.text = TextManager.Instance["Gotcha.StableLabels.HelpMenuPopup.Help3"];
            this.reinforceLabel.text = TextManager.Instance["Gotcha.StableLabels.HelpMenuPopup.Help4"];
            this.skillLabel.text = TextManager.Instance["Gotcha.StableLabels.HelpMenuPopup.Help5"];
            this.gameItemLabel.text = TextManager.Instance["Gotcha.StableLabels.HelpMenuPopup.Help6"];
            this.settingLabel.text = TextManager.Instance["Gotcha.StableLabels.HelpMenuPopup.Help7"];
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// 画像取得
    /// </summary>
    /// <param name="idx">番号</param>
    public Texture GetTexture(int idx)
    {
        // idx must be within 0 to texture.Length - 1; an out-of-range idx throws instead of
        // returning null.
        return this.texture[idx];
    }
}
