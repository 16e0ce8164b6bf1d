/*
 * Analytics calls a backend supplies: session start and end, user id, and plain, parameterized or
 * timed event logging.
 */
using System.Collections.Generic;

public interface IStatisticsBinding {
	void StartSession();
	void EndSession();
	void LogEvent (string eventName, bool isTimed);
	void LogEventWithParameters (string eventName, Dictionary<string, string> parameters, bool isTimed);
	void EndTimedEvent (string eventName);
	void SetUserId (string userId);
}
