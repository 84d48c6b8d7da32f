/*
 * Holds a sync's outcome flags and message, which AnalyticsManager.Send reports only to Unity
 * Analytics as "firebase_sync".
 */
using Firebase.Database;
using UnityEngine;

public struct Analytics_FirebaseSync
{
    public bool complete;
    public bool failed;
    public bool canceled;
    public string message;

    public Analytics_FirebaseSync(bool complete, bool failed, bool canceled, string message)
    {
        this.complete = complete;
        this.failed = failed;
        this.canceled = canceled;
        this.message = message;
    }
}
