/*
 * Plays a sound effect when applied. Its name can be replaced from the actor's slot settings, and
 * it is preloaded when settings load.
 */
using UnityEngine;

public class ActionEffectSoundPlay : ActionBase
{
    [SerializeField]
    protected bool isSequential;
    [SerializeField]
    protected string soundLookupName = string.Empty;
    [SerializeField]
    protected string soundName = string.Empty;
    [SerializeField]
    private float volume = 1.0f;
    [SerializeField]
    private int layer = -1;

    public ActionEffectSoundPlay()
        : base()
    {
    }

    protected override void ProcessApplying()
    {
        // The base is not called, so any sub-action or sub-animation set on this component is not
        // triggered.
        PlaySound();
    }

    public override void LoadSettings(Telreto.FxR.SlotToActor slotToActor)
    {
        base.LoadSettings(slotToActor);
        if (slotToActor != null)
        {
            // Only a non-empty lookup result replaces the serialized soundName.
            string soundTemp = slotToActor.GetDictionaryString(soundLookupName);
            if (soundTemp != null && soundTemp != string.Empty)
            {
                soundName = soundTemp;
            }
        }

        if (SoundController.Instance != null)
        {
            SoundController.Instance.LoadSound(soundName);
        }
    }

    public void PlaySound()
    {
        if (!isSequential)
        {
            SoundController.Instance.PlayEffectIndependant(soundName, volume, layer);
        }
        else
        {
            // Sequential playback passes only the name, so volume and layer apply only to
            // independent playback.
            SoundController.Instance.PlayEffect(soundName);
        }
        
    }
}
