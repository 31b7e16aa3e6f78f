/*
 * Thin static wrapper over Unity Analytics custom events; the payload variant logs a message and
 * sends nothing when the dictionary is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsManager
{
	public static void BasicCustomEvent(string _message)
	{
		Analytics.CustomEvent(_message);
	}

	public static void PayloadCustomEvent(string _message, Dictionary<string,object> _payload)
	{
		if(_payload.Count <= 0)
		{
			Debug.Log("You Tried to send a payload event without a payload!");
			return;
		}

		Analytics.CustomEvent(_message,_payload);
	}
}
