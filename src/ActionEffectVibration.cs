/*
 * Vibrates the handheld device when applied, only if vibration is on in the settings; no
 * sub-action or sub-animation runs.
 */
using Telreto.FxR;

using UnityEngine;

public class ActionEffectVibration : ActionBase
{
    public ActionEffectVibration()
        : base()
    {
    }

    protected override void ProcessApplying()
    {
        if (ModelManager.Instance.SettingStorage.Vibration)
        {
            Handheld.Vibrate();
        }
    }
}
