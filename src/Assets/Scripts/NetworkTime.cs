/*
 * Keeps a clock in Unix seconds: GetCurrent reads the device's UTC time and, by default, stamps
 * Time.time, and NowCached adds the whole Unity seconds elapsed since that stamp.
 */
using System;
using UnityEngine;

public static class NetworkTime
{
    public static bool Initialized;

    private static long current;
    private static float unityTime;

    public static long NowCached
    {
        get { return current + (long)(Time.time - unityTime); }
    }

    public static long GetCurrent(bool setUnityTime = true)
    {
        current = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        Initialized = true;
        if (setUnityTime)
            SetUnityTime();
        return current;
    }

    public static void SetUnityTime()
    {
        unityTime = Time.time;
    }

    public static int GetNextDay()
    {
        if (!Initialized)
            return -1;
        // Rounds up to the next UTC midnight, e.g. 90000 gives 172800; before any GetCurrent call
        // it returns -1.
        return (int)(NowCached / 86400 + 1) * 86400;
    }

    public static DateTime FromTimestamp(long timestamp)
    {
        return DateTimeOffset.FromUnixTimeSeconds(timestamp).UtcDateTime;
    }
}
