/*
 * Static wrapper over the Firebase Realtime Database. Init sets the default app's editor database
 * URL and caches the "servers" reference. LoadServers, WatchRoom and UnWatchRoom use that
 * reference, so Init must be called before them. The Load methods fetch once and pass the
 * snapshot, or null on failure, to a callback run from ContinueWith, which is not tied to Unity's
 * main thread.
 */
using Firebase.Database;
using Firebase.Unity.Editor;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class DatabaseGateway
{
    private static DatabaseReference _serversRef;

    public static void Init(string url, string userId = "")
    {
        FirebaseEditorExtensions.SetEditorDatabaseUrl(Firebase.FirebaseApp.DefaultInstance, url);
        _serversRef = FirebaseDatabase.DefaultInstance.GetReference("servers");
    }

    public static void Load(string path, Action<DataSnapshot> callback)
    {
        Debug.Log("...loading " + path + " from database.");

        FirebaseDatabase.DefaultInstance
            .GetReference(path)
            .GetValueAsync().ContinueWith(task => {

                if (task.IsFaulted)
                {
                    // Every inner exception is logged before the callback receives null, so
                    // callers must handle a null snapshot.
                    foreach (var er in task.Exception.InnerExceptions)
                    {
                        Debug.LogError(er.Message);
                    }
                    callback(null);
                }
                else if (task.IsCompleted)
                {
                    callback(task.Result);
                }
            });
    }

    public static void Load(string path, KeyValuePair<string, double> filter, Action<DataSnapshot> callback)
    {
        // Returns only the children of path whose field named filter.Key equals the number
        // filter.Value. A failure passes null without logging.
        FirebaseDatabase.DefaultInstance
            .GetReference(path)
            .OrderByChild(filter.Key)
            .EqualTo(filter.Value)
            .GetValueAsync()
            .ContinueWith((task) =>
            {
                if (task.IsFaulted)
                {
                    callback(null);
                }
                else if (task.IsCompleted)
                {
                    callback(task.Result);
                }
            });
    }

    public static DatabaseReference GetRef(string path)
    {
        return FirebaseDatabase.DefaultInstance.GetReference(path);
    }

    public static void LoadServers(Action<Dictionary<string, object>> callback)
    {
        _serversRef
            .GetValueAsync()
            .ContinueWith((task) =>
            {

                if (task.IsFaulted)
                {
                    callback(null);
                }
                else if (task.IsCompleted)
                {
                    // The snapshot value is cast to a dictionary, and a missing node yields null
                    // here rather than a failure.
                    callback((Dictionary<string, object>)task.Result.Value);
                }
            });
    }

    public static void Watch(string path, string child, EventHandler<ValueChangedEventArgs> handler)
    {
        // Firebase raises the handler with the current value on subscription and again on each
        // change. UnWatch needs the same path, child and handler instance to detach it.
        FirebaseDatabase.DefaultInstance.GetReference(path).Child(child).ValueChanged += handler;
    }

    public static void UnWatch(string path, string child, EventHandler<ValueChangedEventArgs> handler)
    {
        FirebaseDatabase.DefaultInstance.GetReference(path).Child(child).ValueChanged -= handler;
    }

    public static void WatchRoom(string server, int room, EventHandler<ValueChangedEventArgs> modeChange, EventHandler<ValueChangedEventArgs> usersChange)
    {
        // Listens at servers/{server}/data/rooms/{room}/state and at its users sibling.
        // UnWatchRoom must receive the same two handlers.
        _serversRef.Child(server).Child("data/rooms/" + room).Child("state").ValueChanged += modeChange;
        _serversRef.Child(server).Child("data/rooms/" + room).Child("users").ValueChanged += usersChange;
    }

    public static void UnWatchRoom(string server, int room, EventHandler<ValueChangedEventArgs> modeChange, EventHandler<ValueChangedEventArgs> usersChange)
    {
        _serversRef.Child(server).Child("data/rooms/" + room).Child("state").ValueChanged -= modeChange;
        _serversRef.Child(server).Child("data/rooms/" + room).Child("users").ValueChanged -= usersChange;
    }
}
