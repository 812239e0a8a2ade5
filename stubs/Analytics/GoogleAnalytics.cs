// Stand-in for the GoogleAnalytics plugin: events and errors are written to the log instead of being sent.
using UnityEngine;

public static class GoogleAnalytics
{
	public static void LogEvent(string eventName) { Debug.Log("Analytics: " + eventName); }

	public static void LogError(string description, bool isFatal) { Debug.Log("Analytics: error: " + description + (isFatal ? " (fatal)" : "")); }
}
