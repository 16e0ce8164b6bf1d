/*
 * Base for animations driven by an actor's events: ObjectActorInteractive compares StartingEvent
 * and StopEvent against each event it dispatches. Init runs lazily from every entry point and
 * resolves the global setting only if a GameObject named "SettingController" exists. LoadResource
 * builds animationName from the slot dictionary wrapped in preFix and postFix, for example "a_" +
 * "run" + "_l" gives "a_run_l". A null or empty lookup leaves animationName unchanged.
 */
using Telreto.FxR;
using UnityEngine;

public class ObjectAnimation : MonoBehaviour
{
    [SerializeField]
    protected ObjectActor ownerActor = null;

    [SerializeField]
    private EventTypeForAction startingEvent;

    [SerializeField]
    private EventTypeForAction stopEvent;

	[SerializeField]
    protected string animationLookupName = null;
	
    [SerializeField]
    protected string animationName = null;
	
	[SerializeField]
    private string globalSettingToCheck = string.Empty;
	
	[SerializeField]
    protected bool checkSettingIfNot = false;
	
	[SerializeField]
	protected string preFix = string.Empty;
	
	[SerializeField]
	protected string postFix = string.Empty;
	
	private bool isInited = false;
	
	protected BoolCarrier globalSettingBoolCarrier;

	#region Properties		
	public ObjectActor OwnerActor
	{
		get
		{
			return this.ownerActor;
		}
	}

	public EventTypeForAction StartingEvent
	{
		get
		{
			return this.startingEvent;
		}
	}

	public EventTypeForAction StopEvent
	{
		get
		{
			return this.stopEvent;
		}
	}

    public string AnimationLookupName
    {
        get
        {
            return this.animationLookupName;
        }
    }
	
	public string AnimationName
	{
		get
		{
			return animationName;
		}
		set
		{
			this.animationName = value;
		}
	}
	#endregion Properties
	
	#region Methods
	#region unityEvents
	private void Start()
	{
		this.Init();
	}
	
	private void Init()
	{
		if (this.isInited)
		{
			return;
		}
		// The flag is set before SetRefs, so SetRefs calling Init back returns at once instead of
		// recursing.
		this.isInited = true;
		this.SetRefs();
		if(GameObject.Find("SettingController") != null)
		{
			globalSettingBoolCarrier = SettingController.Instance.GetBoolCarrierWithName(globalSettingToCheck);
		}
	}
	#endregion // unityEvents

    public virtual void LoadResource(SlotToActor slotToActor)
    {
		this.Init();
		
        if (slotToActor != null)
        {
			string animationNameToCheck = slotToActor.GetDictionaryString(this.animationLookupName);
			if (animationNameToCheck != null && animationNameToCheck != string.Empty)
			{
				this.animationName = preFix + animationNameToCheck + postFix;
			}
        }
    }
	
	protected virtual void SetRefs()
	{
		this.Init();
	}

	public virtual void StartAnimation()
	{
		this.Init();
	}
	
	public virtual void StopAnimation()
	{
		this.Init();
	}
	
	public virtual void StopAnimationAfter(float time)
	{
		this.Init();
	}
	
	/// <summary>
	/// The base has no timing, so it reports 0 seconds left.
	/// </summary>
	public virtual float CheckTimeLeft()
	{
		this.Init();
		return 0;
	}
	#endregion // Methods
}
