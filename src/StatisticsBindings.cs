/*
 * Two IStatisticsBinding implementations and a factory. DummyStatisticsBinding writes each call to
 * the Unity console with a "StatisticsManager =>" prefix, while AndroidFlurryBinding's methods
 * have empty bodies. MakeBinding always returns a new AndroidFlurryBinding, so callers that go
 * through the factory never get the logging binding.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class AndroidFlurryBinding : IStatisticsBinding {
	
	private const string apiKey = "YOUR_FLURRY_API_KEY";
	
	
	public AndroidFlurryBinding()
	{
	}
	
	public void StartSession() {
	}
	
	public void EndSession() {
	}
	
	public void LogEvent(string eventName, bool isTimed) {
	}
	
	public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed) {
	}
	
	public void EndTimedEvent(string eventName) {
	}
	
	public void SetUserId(string userId) {
	}
}
public class DummyStatisticsBinding : IStatisticsBinding {
	
	public DummyStatisticsBinding()
	{
	}
	
	public void StartSession() {
		Debug.Log ("StatisticsManager => StatisticsSession Started");
	}
	
	public void EndSession() {
		Debug.Log ("StatisticsManager => StatisticsSession Ended");
	}
	
	public void LogEvent(string eventName, bool isTimed) {
		Debug.Log ("StatisticsManager => Event: " + eventName);
	}
	
	public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed) {
		// The isTimed flag is not logged, and the parameter dictionary is written out through
		// toJson.
		Debug.Log ("StatisticsManager => Event: " + eventName + ", Parameters: " + parameters.toJson());
	}
	
	public void EndTimedEvent(string eventName) {
		Debug.Log ("StatisticsManager => End Event: " + eventName);
	}
	
	public void SetUserId(string userId) {
		Debug.Log ("StatisticsManager => User Id: " + userId);
	}
}

public class StatisticsBindingFactory {
	
	public StatisticsBindingFactory() { }
	
	public static IStatisticsBinding MakeBinding() {
		return new AndroidFlurryBinding();
	}
}
