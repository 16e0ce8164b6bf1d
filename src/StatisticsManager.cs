/*
 * Forwards analytics calls to an IStatisticsBinding made at Start, tying the session to the
 * component's lifetime: the session starts in Start and ends in OnDestroy. When the factory
 * returns no binding, every logging method does nothing.
 */
using Telreto;
using UnityEngine;
using System.Collections.Generic;
using System;

public class StatisticsManager : MonoBehaviour
{
	static bool didFindBefore = false;
    static StatisticsManager instance = null;
	protected static string lookupName = "StatisticsManager";
	public static StatisticsManager Instance
	{
		get
		{
			// The scene is searched by name only on the first call. If nothing is found, the flag
			// still stops later searches, and the property keeps returning null.
			if (instance == null && !didFindBefore)
			{
				GameObject search = GameObject.Find(lookupName);
				if(search != null)
					instance = search.GetComponent<StatisticsManager>();
				if(instance == null)
					Debug.Log("Couldn't find GameObject: " + lookupName);

				didFindBefore = true;
				return instance;
			}
			return instance;
		}
	}
	
	IStatisticsBinding binding;
	
	
	// Use this for initialization
	void Start ()
	{
		binding = StatisticsBindingFactory.MakeBinding();
		if (binding != null)
			binding.StartSession();
	}


	
	void OnDestroy()
	{
		if (binding != null)
			binding.EndSession();
	}
	
	public void LogEvent( string eventName, bool isTimed )
	{
		if (binding != null)
			binding.LogEvent(eventName, isTimed);
	}
	
	public void LogEvent( string eventName )
	{
		LogEvent( eventName, false );
	}
	
	public void LogEventWithParameters( string eventName, Dictionary<string, string> param, bool isTimed )
	{
		
		if (binding != null)
			binding.LogEventWithParameters(eventName, param, isTimed);
	}
	
	public void LogEventWithParameters( string eventName, Dictionary<string, string> param )
	{
		LogEventWithParameters( eventName, param, false );
	}
	
	public void EndTimedEvent( string eventName )
	{
		if (binding != null)
			binding.EndTimedEvent(eventName);
		
	}
	
	public void SetUserId( string userId )
	{
		if (binding != null)
			binding.SetUserId(userId);
	}
	
	/// <summary>
	/// Fields are not zero-padded, so a one-digit month or minute prints as a single digit. The
	/// time comes from the local clock.
	/// </summary>
	public static string GetNowForLog()
	{
		return string.Format("{0}.{1}.{2} {3}:{4}",
		                     DateTime.Now.Year,
		                     DateTime.Now.Month,
		                     DateTime.Now.Day,
		                     DateTime.Now.Hour,
		                     DateTime.Now.Minute);
	}
	
	/// <summary>
	/// Date-only form with the same unpadded year.month.day layout.
	/// </summary>
	public static string GetNowForRangedLog()
	{
		return string.Format("{0}.{1}.{2}",
		                     DateTime.Now.Year,
		                     DateTime.Now.Month,
		                     DateTime.Now.Day);
	}
}
