/*
 * Turns each gameplay analytics struct into a string-keyed parameter dictionary and reports it as
 * a named custom event. Each static Send overload works on its own. It copies the struct's fields
 * into a new dictionary, hands that dictionary to Unity Analytics under a fixed event name, then
 * to AppsFlyer_Analytics under the same name, and logs Unity's AnalyticsResult. The
 * Analytics_FirebaseSync overload reports only to Unity Analytics. Callers pick the event purely
 * by the struct type they pass.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Holds no state of its own, and every member is static, so it can be called without a scene
/// instance.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
    public static void Send(Analytics_Finish data)
    {
        // These keys become the event's parameter names in both sinks, so renaming one changes
        // what gets reported.
        Dictionary<string, object> eventParameters = new Dictionary<string, object>
        {
            {"carName", data.carName},
            {"carStars", data.carStars},
            {"mode", data.mode},
            {"trackId", data.trackId},
            {"score", data.score},
            {"exp", data.exp},
            {"money", data.money},
            {"playerLevel", data.playerLevel},
            {"doubleRewardIsTaken", data.doubleRewardIsTaken},
            {"time", data.time},
        };

        // The result is only logged and never checked, so the second sink is called whatever Unity
        // Analytics returns.
        AnalyticsResult analyticsResult = Analytics.CustomEvent("finish", eventParameters);
        AppsFlyer_Analytics.SendEventData("finish", eventParameters);
        
        Debug.Log("Analytics finish result: " + analyticsResult);
    }
    
    public static void Send(Analytics_Level data)
    {
        Dictionary<string, object> eventParameters = new Dictionary<string, object>
        {
            {"playerLevel", data.playerLevel},
            {"installDate", data.installDate},
            {"daysFromInstall", data.daysFromInstall},
        };

        AnalyticsResult analyticsResult = Analytics.CustomEvent("level", eventParameters);
        AppsFlyer_Analytics.SendEventData("level", eventParameters);
        
        Debug.Log("Analytics level result: " + analyticsResult);
    }

    public static void Send(Analytics_Daily data)
    {
        Dictionary<string, object> eventParameters = new Dictionary<string, object>
        {
            {"playerLevel", data.playerLevel},
            {"installDate", data.installDate},
            {"daysFromInstall", data.daysFromInstall},
            {"dailyIndex", data.dailyIndex},
            {"doubleRewardIsTaken", data.doubleRewardIsTaken}
        };

        AnalyticsResult analyticsResult = Analytics.CustomEvent("daily", eventParameters);
        AppsFlyer_Analytics.SendEventData("daily", eventParameters);
        
        Debug.Log("Analytics daily result: " + analyticsResult);
    }
    
    public static void Send(Analytics_Fps data)
    {
        // The device fields were captured when the Analytics_Fps value was built, not at send
        // time.
        Dictionary<string, object> eventParameters = new Dictionary<string, object>
        {
            {"fps", data.fps},
            {"qualityLevel", data.qualityLevel},
            {"os", data.os},
            {"processorsCount", data.processorsCount},
            {"processorFrequency", data.processorFrequency},
            {"processorType", data.processorType},
            {"graphicsMemorySize", data.graphicsMemorySize},
            {"systemMemorySize", data.systemMemorySize},
        };

        var analyticsResult = Analytics.CustomEvent("fps", eventParameters);
        AppsFlyer_Analytics.SendEventData("fps", eventParameters);
        
        Debug.Log("Analytics fps result: " + analyticsResult);
    }

    public static void Send(Analytics_Car data)
    {
        Dictionary<string, object> eventParameters = new Dictionary<string, object>
        {
            {"playerLevel", data.playerLevel},
            {"source", data.source},
            {"rentType", data.rentType},
            {"value", data.value},
            {"carName", data.carName}
        };

        var analyticsResult = Analytics.CustomEvent("car", eventParameters);
        AppsFlyer_Analytics.SendEventData("car", eventParameters);
        
        Debug.Log("Analytics car result: " + analyticsResult);
    }
    
    public static void Send(Analytics_Money data)
    {
        Dictionary<string, object> eventParameters = new Dictionary<string, object>
        {
            {"playerLevel", data.playerLevel},
            {"moneyType", data.moneyType},
            {"moneyCount", data.moneyCount},
            {"source", data.source},
        };

        var analyticsResult = Analytics.CustomEvent("money", eventParameters);
        AppsFlyer_Analytics.SendEventData("money", eventParameters);
        
        Debug.Log("Analytics money result: " + analyticsResult);
    }

    /// <summary>
    /// Unlike the other overloads, this one sends nothing to AppsFlyer_Analytics and keeps the
    /// event name in a local variable.
    /// </summary>
    public static void Send(Analytics_FirebaseSync data)
    {
        string eventName = "firebase_sync";
        
        Dictionary<string, object> eventParameters = new Dictionary<string, object>
        {
            {"complete", data.complete},
            {"failed", data.failed},
            {"canceled", data.canceled},
            {"message", data.message},
        };

        var analyticsResult = Analytics.CustomEvent(eventName, eventParameters);
        
        Debug.Log("Analytics firebase sync result: " + analyticsResult);
    }
    
}
