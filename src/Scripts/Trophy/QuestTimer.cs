/*
 * Decides whether a deadline has passed and logs both times and the comparison. A current time
 * equal to the deadline already counts as timed out.
 */
using System;
using UnityEngine;

public class QuestTimer
{
    public static bool IsTimeOut(DateTime currentTime, DateTime specifiedTime)
    {
        Debug.Log($"DateTimeCurrentValue: {currentTime}");
        Debug.Log($"DateTimeNextValue: {specifiedTime}");
        Debug.Log($"DateTimeValue: {DateTime.Compare(currentTime, specifiedTime)}");
        Debug.Log($"IsTimeOut" + (DateTime.Compare(currentTime, specifiedTime) >= 0));
        return DateTime.Compare(currentTime, specifiedTime) >= 0;
    }

}
