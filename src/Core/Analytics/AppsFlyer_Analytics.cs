using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer_Analytics
{
    /// <summary>
    /// Only logs the event. eventValues must not be null, because it is enumerated.
    /// </summary>
    public static void SendEventData(string eventName, Dictionary<string, object> eventValues)
    {
        Debug.Log("AppsFlyer event " + eventName + ": " + string.Join(", ", eventValues.Select(v => v.Key + "=" + v.Value)));
    }

    public static void SendInAppData(string currency, string price)
    {
        Debug.Log("AppsFlyer purchase: " + price + " " + currency);
    }
}
