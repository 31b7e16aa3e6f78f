/*
 * Sends one Unity Analytics custom event each time the component is enabled, built from an
 * inspector-set event name and name/value string pairs. OnEnable rebuilds a reused payload
 * dictionary and hands it to AnalyticsManager.PayloadCustomEvent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Analytics;

/// Adds extra analytics event, customized in the inspector, when attached script is enabled
public class AnalyticsNotifier : MonoBehaviour
{
    [System.Serializable]
    public class CustomEventParam
    {
        public string paramName = string.Empty;
        public string paramValue = string.Empty;
    }

    [SerializeField]
    CustomEventParam[] onEnableCustomEventParams;

    [SerializeField]
    string onEnableCustomEventName = string.Empty;
    
    #region Custom Event Data

    Dictionary<string,object> payload = new Dictionary<string, object>();
    #endregion

    void OnEnable()
    {
        // An empty or null name turns the event off entirely.
        if (!string.IsNullOrEmpty(onEnableCustomEventName))
        {
            // The dictionary lives across enables, so it is cleared first; otherwise a second
            // enable would throw on the keys already added.
            payload.Clear();
            if (onEnableCustomEventParams != null && onEnableCustomEventParams.Length > 0)
            {
                for(int i = 0; i < onEnableCustomEventParams.Length; i++)
                {
                    payload.Add(onEnableCustomEventParams[i].paramName, onEnableCustomEventParams[i].paramValue);
                }
            }
            // With no params the payload is empty, so PayloadCustomEvent only logs and no event is
            // sent.
            AnalyticsManager.PayloadCustomEvent(onEnableCustomEventName,payload);
        }
    }
}
