using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class FirebaseController : MonoBehaviour 
{
    /// <summary>
    /// Set in Awake; every static method that starts a coroutine goes through it, so it is null and
    /// those calls fail until the component has woken.
    /// </summary>
    private static FirebaseController Instance;
    /// <summary>
    /// Set once an auth path ends, including anonymous fallback and a failed dependency fix, so it
    /// means "attempt finished", not "signed in".
    /// </summary>
    public static bool Initialized;
    /// <summary>
    /// Set only by the success paths and AuthAnon, never by the dependency-failure branch;
    /// Authorized also needs it.
    /// </summary>
    public static bool Ready;

    /// <summary>
    /// Database key used for profile, track-record and dynamic-data calls when no user is signed
    /// in, such as after EditorMode.
    /// </summary>
    public static string UNITY_TEST_NAME = "test_unity_player_13";

    private static FirebaseUser user;
    private static FirebaseAuth auth;

    /// <summary>
    /// With ConnectionType this gates the network calls: reads mostly check this flag alone, writes
    /// also demand ConnectionType 1.
    /// </summary>
    private static bool ConnectedToFirebase;
    /// <summary>
    /// 0 while a sign-in is in flight, 1 when a Firebase user exists or EditorMode forced it, 2 for
    /// the anonymous fallback; writes compare against 1 only.
    /// </summary>
    private static int ConnectionType;
    /// <summary>
    /// Handle of the pending debounced save, kept so a newer WaitAndSaveProfileData call can cancel
    /// it.
    /// </summary>
    private static Coroutine waitCoroutine;
    /// <summary>
    /// Shared between LoadProfileData and its timeout coroutine: true once the timeout has already
    /// answered, so the late database result is dropped.
    /// </summary>
    private static bool skipped;
    /// <summary>
    /// Timeout coroutine of the current profile load; a new load overwrites it, and the database
    /// continuation stops it when it answers first.
    /// </summary>
    private static Coroutine loadProfileCoroutine;

    /// <summary>
    /// The anonymous path leaves user null, so it is Ready but not Authorized.
    /// </summary>
    public static bool Authorized
    {
        get
        {
            return user != null && Initialized && Ready;
        }
    }

    /// <summary>
    /// Gives the same result as PlayerID: an empty string while no Firebase user exists, including
    /// in anonymous and editor mode.
    /// </summary>
    public static string GetPlayerID()
    {
        if (user != null)
            return user.UserId;

        return string.Empty;
    }

    public static string PlayerID
    {
        get
        {
            if (user != null)
                return user.UserId;

            return string.Empty;
        }
    }

    /// <summary>
    /// Starts as UnavailableOther and is only refreshed by CheckDependencesAndAuth.
    /// </summary>
    static DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

    private void Awake()
    {
        // Keeps this object alive across scene loads so Instance and its coroutines survive scene
        // changes.
        DontDestroyOnLoad(this);
        Instance = this;
        
        var app = Firebase.FirebaseApp.DefaultInstance;
        // Points the default app's Realtime Database at a fixed database address, needed when
        // running inside the editor.
        Firebase.Unity.Editor.FirebaseEditorExtensions.SetEditorDatabaseUrl(app, "https://game-database.example/");
    }

    private IEnumerator Start()
    {
        // The one-second wait delays the weekend offer request until after startup; by then Awake
        // has set Instance, which GetWeekendOfferData uses.
        yield return new WaitForSeconds(1.0f);
        
        GetWeekendOfferData();
    }

    /// <summary>
    /// Marks the session as signed in (type 1) without a user and without setting Ready, so profile
    /// calls fall back to UNITY_TEST_NAME.
    /// </summary>
    public static void EditorMode()
    {
        Initialized = true;
        ConnectedToFirebase = true;
        ConnectionType = 1;
    }
    
    /// <summary>
    /// Both tokens must be non-empty to use Google sign-in; if either is null or empty the session
    /// goes anonymous instead.
    /// </summary>
    public static void CheckDependencesAndAuth(string googleIdToken, string googleAccessToken)
    {
        dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
        if (dependencyStatus != Firebase.DependencyStatus.Available)
        {
            Debug.Log("Firebase_controller dependencies are not available");
            // When dependencies are missing, a fix is attempted and the status checked again
            // before any sign-in happens.
            Firebase.FirebaseApp.FixDependenciesAsync().ContinueWith(task => {
                Debug.Log("Firebase_controller dependencies task done");
                dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
                if (dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    Debug.Log("Firebase_controller dependencies are available 1");
                    if (string.IsNullOrEmpty(googleIdToken) ||
                        string.IsNullOrEmpty(googleAccessToken))
                    {
                        AuthAnon();
                    }
                    else
                    {
                        Auth(googleIdToken, googleAccessToken);
                    }

                }
                else
                {
                    Debug.LogError(
                        "Could not resolve all Firebase dependencies: " + dependencyStatus);
                    // Initialized is set but Ready and ConnectionType stay as they were, so
                    // Authorized remains false and the writes stay blocked.
                    Initialized = true;
                }
            });
        }
        else
        {
            Debug.Log("Firebase_controller dependencies are available 2");
            if (string.IsNullOrEmpty(googleIdToken) ||
                       string.IsNullOrEmpty(googleAccessToken))
            {
                AuthAnon();
            }
            else
            {
                Auth(googleIdToken, googleAccessToken);
            }
        }
    }

    /// <summary>
    /// An empty user id skips the token request and goes straight to the anonymous state.
    /// </summary>
    public static void AuthToken(string userID)
    {
        if (string.IsNullOrEmpty(userID))
        {
            AuthAnon();
            return;
        }

        Debug.Log("request custom token for the user id=" + userID);

        // The token is fetched over HTTP in a coroutine on the stored Instance, so Awake must
        // already have run.
        Instance.StartCoroutine(requestToken(userID));
    }

    private static IEnumerator requestToken(string userID)
    {
        WWW www = new WWW("https://game-functions.example/getLocalData?uid=" + userID);
        yield return www;
        string token = www.text;

        // A request error is only logged; control falls through, and an empty body then leads to
        // anonymous mode.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
        }

        if (string.IsNullOrEmpty(token))
        {
            AuthAnon();
        }
        else
        {
            FirebaseAuthToken(token);
        }
    }

    /// <summary>
    /// Signs in with a server-issued custom token; every failure, cancelled or faulted, falls back
    /// to AuthAnon rather than leaving the state pending.
    /// </summary>
    private static void FirebaseAuthToken(string token)
    {
        // The state is reset to pending (type 0, no user) so callers cannot act on a previous
        // session while this sign-in runs.
        ConnectedToFirebase = false;
        ConnectionType = 0;
        user = null;

        Debug.Log("Firebase_controller with token auth");

        auth = FirebaseAuth.DefaultInstance;
        auth.SignInWithCustomTokenAsync(token).ContinueWith(task => {
            if (task.IsCanceled)
            {
                Debug.LogError("Firebase_controller SignInWithCredentialAsync was canceled.");
                AuthAnon();
                return;
            }
            if (task.IsFaulted)
            {
                Debug.LogError("Firebase_controller SignInWithCredentialAsync encountered an error: " + task.Exception);
                AuthAnon();
                return;
            }

            user = task.Result;
            Debug.LogFormat("Firebase_controller User signed in successfully: {0} ({1})",
                user.DisplayName, user.UserId);

            // The token is stored in PlayerPrefs only after a successful sign-in.
            PlayerPrefs.SetString("user_auth_token", token);

            Initialized = true;
            ConnectionType = 1;
            ConnectedToFirebase = true;
            Ready = true;
        }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>
    /// Fallback state: reads over HTTP still run (connected), but every write that requires
    /// ConnectionType 1 is skipped, and PlayerID is empty.
    /// </summary>
    private static void AuthAnon()
    {
        Debug.Log("Firebase_controller auth anon");
        Initialized = true;
        ConnectedToFirebase = true;
        ConnectionType = 2;
        user = null;
        Ready = true;
    }

    /// <summary>
    /// Exchanges Google ID and access tokens for a Firebase credential; the state stays pending
    /// (type 0, no user) until the sign-in task ends.
    /// </summary>
    private static void Auth(string googleIdToken, string googleAccessToken)
    {
        ConnectedToFirebase = false;
        ConnectionType = 0;
        user = null;

        Debug.Log("Firebase_controller auth");
        auth = FirebaseAuth.DefaultInstance;
        Credential credential =
        GoogleAuthProvider.GetCredential(googleIdToken, googleAccessToken);
        auth.SignInWithCredentialAsync(credential).ContinueWith(task => {
            if (task.IsCanceled)
            {
                Debug.LogError("Firebase_controller SignInWithCredentialAsync was canceled.");
                AuthAnon();
                return;
            }
            if (task.IsFaulted)
            {
                Debug.LogError("Firebase_controller SignInWithCredentialAsync encountered an error: " + task.Exception);
                AuthAnon();
                return;
            }

            // ConnectionType becomes 1 before user is assigned; Ready is set last, so Authorized
            // turns true only after user exists.
            Initialized = true;
            ConnectionType = 1;
            ConnectedToFirebase = true;
            
            user = task.Result;
            Debug.LogFormat("Firebase_controller User signed in successfully: {0} ({1})",
                user.DisplayName, user.UserId);

            Ready = true;
        });
    }

    /// <summary>
    /// Debounces saves: each call cancels the pending wait and starts a new 0.5 second one, so a
    /// burst of calls writes only the last data. Nothing happens while Instance is null.
    /// </summary>
    public static void WaitAndSaveProfileData(DataBase.PlayerData playerData)
    {
        if(Instance != null)
        {
            if (waitCoroutine != null)
            {
                Instance.StopCoroutine(waitCoroutine);
            }

            waitCoroutine = Instance.StartCoroutine(WaitAndSaveCor(playerData));
        }
    }

    private static IEnumerator WaitAndSaveCor(DataBase.PlayerData playerData)
    {
        Debug.Log("wait before save profile data");
        yield return new WaitForSeconds(0.5f);
        SaveProfileData(playerData);
    }

    /// <summary>
    /// Writes the whole profile as JSON to users/{id}; SetRawJsonValueAsync replaces that node, so
    /// fields absent from playerData are removed from the database.
    /// </summary>
    public static void SaveProfileData(DataBase.PlayerData playerData)
    {
        // Only type 1 sessions write; anonymous and pending sessions return silently.
        if (!ConnectedToFirebase || ConnectionType != 1) return;

        Debug.Log("SaveProfileData");

        string id = string.Empty;
        if (user != null)
        {
            id = user.UserId;
        }
        else
        {
            // Only reached in a type 1 session without a user, which EditorMode produces.
            id = UNITY_TEST_NAME;
        }

        if (!string.IsNullOrEmpty(id))
        {
            if (playerData != null)
            {
                string json = JsonConvert.SerializeObject(playerData);
                Debug.Log(json);

                Debug.Log("Firebase_controller User id: " + id);
                Task task = FirebaseDatabase.DefaultInstance
                  .RootReference.Child("users").Child(id).SetRawJsonValueAsync(json);

                if (Instance != null)
                {
                    // The write is not awaited; the coroutine only polls it and logs how it ended.
                    Instance.StartCoroutine(Instance.waitForTaskResult(task));
                }
            }
            else
            {
                Debug.Log("Firebase_controller playerData is null");
            }
        }
        else
        {
            Debug.Log("Firebase_controller User is null");
        }
    }

    /// <summary>
    /// Answers null after three seconds and sets skipped, so a slower database reply is ignored
    /// instead of invoking the callback a second time.
    /// </summary>
    private static IEnumerator waitForTimeout(Action<DataBase.PlayerData> callback)
    {
        Debug.Log("FirebaseController: Wait for skip");
        yield return new WaitForSeconds(3.0f);
        Debug.Log("FirebaseController: SKIP");

        skipped = true;
        callback.Invoke(null);
    }

    /// <summary>
    /// Reads users/{id} and answers through the callback once: with parsed data, or with null when
    /// the session is not type 1, the read fails, parsing fails, or three seconds pass first.
    /// </summary>
    public static void LoadProfileData(Action<DataBase.PlayerData> callback)
    {
        if (!ConnectedToFirebase || ConnectionType != 1)
        {
            callback.Invoke(null);
            return;
        }

        Debug.Log("LoadProfileData");

        string id = string.Empty;
        if (user != null)
        {
            id = user.UserId;
        }
        else
        {
            id = UNITY_TEST_NAME;
        }

        if (!string.IsNullOrEmpty(id))
        {
            Debug.Log("Load profile data: " + id);

            Debug.Log("DATABASE: " + (FirebaseDatabase.DefaultInstance.RootReference == null));

            // skipped is cleared before the timeout starts so a stale true from an earlier load
            // cannot hide this result.
            skipped = false;
            loadProfileCoroutine = Instance.StartCoroutine(waitForTimeout(callback));

            FirebaseDatabase.DefaultInstance
                .RootReference.Child("users").Child(id).GetValueAsync().ContinueWith(task => {

                if (skipped)
                    return;

                if (loadProfileCoroutine != null)
                {
                    // The database answered first, so the timeout is stopped to keep it from
                    // invoking the callback with null afterwards.
                    Instance.StopCoroutine(loadProfileCoroutine);
                }

                Debug.Log("TASK: " + (task == null));

                if (task == null)
                {
                    callback.Invoke(null);
                    return;
                }

                if (task.IsFaulted)
                {
                    Debug.Log("TASK EXCEPTION: " + (task.Exception == null));

                    Debug.LogError("GetValueAsync is failed " + task.Exception.Message);
                    callback.Invoke(null);
                }
                else if (task.IsCompleted)
                {
                    Debug.Log("GetValueAsync is success");

                    DataSnapshot snapshot = task.Result;
                    DataBase.PlayerData playerData = null;

                    Debug.Log("SNAPSHOT: " + (snapshot == null));

                    // Any exception while reading the snapshot or parsing, such as a null
                    // snapshot, leaves playerData null and is only logged.
                    try
                    {
                        string json = snapshot.GetRawJsonValue();
                        Debug.Log(json);

                        playerData = JsonConvert.DeserializeObject<DataBase.PlayerData>(json);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogWarning("Error while parsing player data=" + ex.Message);
                    }

                    callback.Invoke(playerData);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }

    /// <summary>
    /// Sends a track record to an HTTP endpoint as form fields instead of writing the database
    /// directly; it needs only a signed-in user, not ConnectionType 1.
    /// </summary>
    public static void SaveTrackDataPost(TrackRecordComplete trackData)
    {
        string id = string.Empty;
        if (user != null)
        {
            id = user.UserId;
        }

        if (!string.IsNullOrEmpty(id))
        {
            Debug.Log("Firebase_controller: user != null");
            if (trackData != null)
            {
                Debug.Log("Firebase_controller: trackdata != null");
                // Mutates the caller's object: playerId is set and compressedTrackRecord is left
                // null even when the record is then rejected.
                trackData.playerId = id;
                // After this call the compressed record is read from compressedTrackRecord and
                // cleared, so the JSON in mainJson carries no copy and the record travels only in
                // its own trackRecord field.
                trackData.OnBeforeSerialize();

                string compressedData = trackData.compressedTrackRecord;

                trackData.compressedTrackRecord = null;

                // Records are dropped when the compressed text exceeds 150000 characters or when
                // mode is 1 with totalTime under 1000.
                if (compressedData.Length > 150000 || ((trackData.mode == 1) && (trackData.totalTime < 1000)))
                    return;

                string json = JsonConvert.SerializeObject(trackData);
                Debug.Log("Firebase_controller User id: " + id);

                WWWForm form = new WWWForm();
                form.AddField("mainJson", json);
                form.AddField("trackRecord", compressedData);
                form.AddField("playerId", id);

                WWW www = new WWW("https://game-functions.example/saveTrackRecord", form);

                // The response is parsed as SaveTrackResponse and handed to onSaveTrackRecord,
                // which only logs it.
                Instance.StartCoroutine(waitForResponse<SaveTrackResponse>(www, onSaveTrackRecord));
            }
            else
            {
                Debug.Log("Firebase_controller trackData is null");
            }
        }
        else
        {
            Debug.Log("Firebase_controller User is null");
        }
    }

    private static void onSaveTrackRecord(SaveTrackResponse response)
    {
        if(response != null)
        {
            Debug.Log(response.status);
        }
        else
        {
            Debug.Log("response is null");
        }
    }

    /// <summary>
    /// Writes the record to two database nodes under the same key, trackId_mode: the JSON without
    /// the compressed data, and the compressed string alone. Example: trackId 7, mode 2 gives key
    /// "7_2".
    /// </summary>
    public static void SaveTrackData(TrackRecordComplete trackData)
    {
        Debug.Log("Firebase_controller: Save data");
        if (!ConnectedToFirebase || ConnectionType != 1) return;

        if (user != null)
        {
            Debug.Log("Firebase_controller: user != null");
            if (trackData != null)
            {
                Debug.Log("Firebase_controller: trackdata != null");
                trackData.playerId = user.UserId;
                trackData.OnBeforeSerialize();

                string compressedData = trackData.compressedTrackRecord;

                trackData.compressedTrackRecord = null;

                // Same rejection rule as SaveTrackDataPost: over 150000 characters, or mode 1 with
                // totalTime below 1000.
                if (compressedData.Length > 150000 || ((trackData.mode == 1) && (trackData.totalTime < 1000)))
                    return;

                string json = JsonConvert.SerializeObject(trackData);
                Debug.Log("Firebase_controller User id: " + user.UserId);

                // Neither write is awaited or checked; each replaces the value stored under its
                // key.
                FirebaseDatabase.DefaultInstance
                  .RootReference.Child("trackRecords").Child(trackData.playerId).Child(trackData.trackId + "_" + trackData.mode).SetRawJsonValueAsync(json);

                FirebaseDatabase.DefaultInstance
                  .RootReference.Child("trackRecordsData").Child(trackData.playerId).Child(trackData.trackId + "_" + trackData.mode).SetValueAsync(compressedData);
            }
            else
            {
                Debug.Log("Firebase_controller trackData is null");
            }
        }
        else
        {
            Debug.Log("Firebase_controller User is null");
        }
    }

    /// <summary>
    /// Asks the server for a track record; the callback gets false only when not connected or on a
    /// request error, and true with a possibly null record otherwise.
    /// </summary>
    public static void GetTrackRecord(int trackId, int mode, float rating, int carId, Action<bool, TrackRecordComplete> callback)
    {
        if (!ConnectedToFirebase)
        {
            callback.Invoke(false, null);
            return;
        }

        string id = string.Empty;
        if (user != null)
        {
            id = user.UserId;
        }
        else
        {
            // Anonymous and editor sessions have no user, so the request is sent with
            // UNITY_TEST_NAME as player id.
            id = UNITY_TEST_NAME;
        }

        if (!string.IsNullOrEmpty(id))
        {
            Debug.Log("get track record");

            string url = string.Format("https://game-functions.example/getTrackRecord?trackId={0}&mode={1}&carStars={2}&playerId={3}&carId={4}", trackId, mode, rating, id, carId);
            WWW www = new WWW(url);

            Instance.StartCoroutine(Instance.requestTrackRecord(www, callback));
        }
    }

    /// <summary>
    /// Unlike GetTrackRecord, a missing user sends an empty playerId rather than UNITY_TEST_NAME.
    /// </summary>
    public static void GetGoldTrackRecord(int trackId, int mode, int carLevel, float rating, Action<bool, TrackRecordComplete> callback)
    {
        if (!ConnectedToFirebase)
        {
            callback.Invoke(false, null);
            return;
        }

        string id = string.Empty;
        if (user != null)
        {
            id = user.UserId;
        }

        Debug.Log("get track record");

        string url = string.Format("https://game-functions.example/getGoldTrackRecord?trackId={0}&mode={1}&carStars={2}&playerId={3}&carLevel={4}", trackId, mode, rating, id, carLevel);
        WWW www = new WWW(url);

        Instance.StartCoroutine(Instance.requestTrackRecord(www, callback));
    }

    /// <summary>
    /// Shared by both track-record requests; it uses nothing from the instance and exists as one so
    /// it can be started on Instance.
    /// </summary>
    private IEnumerator requestTrackRecord(WWW www, Action<bool, TrackRecordComplete> callback)
    {
        Debug.Log("request");
        yield return www;
        Debug.Log("request complete " + www.error);

        TrackRecordComplete resultObject = null;

        if (!string.IsNullOrEmpty(www.error))
        {
            callback.Invoke(false, null);
            yield break;
        }
        else
        {
            if (!string.IsNullOrEmpty(www.text))
            {
                try
                {
                    // A parse failure is logged but still reported as success with a null record,
                    // so callers must handle true with null.
                    resultObject = JsonConvert.DeserializeObject<TrackRecordComplete>(www.text);
                }
                catch (Exception)
                {
                    Debug.LogError("FirebaseController requestTrackRecord parse error");
                }
            }
        }

        callback.Invoke(true, resultObject);
    }

    /// <summary>
    /// Polls the task once per frame until it ends, then logs whether it completed, faulted or was
    /// cancelled along with any exception message.
    /// </summary>
    private IEnumerator waitForTaskResult(Task task)
    {
        while (!task.IsCanceled && !task.IsCompleted && !task.IsFaulted)
        {
            yield return null;
        }

        string exceptionMessage = task.Exception == null ? string.Empty : task.Exception.Message;

        Debug.Log("Task is finished: " + task.IsCompleted + " " + task.IsFaulted + " " + task.IsCanceled + " " + exceptionMessage);
    }

    /// <summary>
    /// Reads the currentVersion3 node and answers "0.0.0" when the read faults; no connection check
    /// is made, so it can run before sign-in.
    /// </summary>
    public static void GetCurrentVersion(Action<string> callback)
    {
        FirebaseDatabase.DefaultInstance
                .RootReference.Child("currentVersion3").GetValueAsync().ContinueWith(task => {
            if (task == null)
            {
                callback.Invoke("0.0.0");
                return;
            }

            if (task.IsFaulted)
            {
                Debug.Log("TASK EXCEPTION: " + (task.Exception == null));

                Debug.LogError("GetCurrentVersion is failed " + task.Exception.Message);
                callback.Invoke("0.0.0");
            }
            else if (task.IsCompleted)
            {
                Debug.Log("GetCurrentVersion is success");

                DataSnapshot snapshot = task.Result;
                // The stored value is turned into text with ToString, so a number stored there
                // becomes its digits.
                string version = snapshot.Value.ToString();

                Debug.Log("GetCurrentVersion: " + version);
                callback.Invoke(version);
            }
        }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>
    /// Loads the 100 highest rows ordered by the Score under one mode/track key, then finds the
    /// player's own row or fetches it separately. The key is "_" + mode plus "_" + trackId when
    /// trackId is positive: mode 2, track 5 gives "_2_5"; track 0 gives "_2".
    /// </summary>
    public static void RequestLeaderboard(int mode, int trackId, System.Action<LeaderboardData> callback)
    {
        if(!ConnectedToFirebase)
        {
            callback.Invoke(null);
            return;
        }

        Debug.Log("RequestLeaderboard mode=" + mode + " track=" + trackId);
        string innerKey = "_" + mode;

        if (trackId > 0)
            innerKey += "_" + trackId;

        string playerId = string.Empty;
        if (user != null)
        {
            playerId = user.UserId;
        }
        else
        {
            playerId = string.Empty;
        }

        Debug.Log("Inner key=" + innerKey);

        FirebaseDatabase.DefaultInstance
          .RootReference.Child("leaderboard").OrderByChild(innerKey + "/Score").LimitToLast(100).GetValueAsync().ContinueWith(task =>
          {
              if (task.IsFaulted)
              {
                Debug.Log("Failed to RequestLeaderboard");
                callback.Invoke(null);
              }
              else if(task.IsCompleted)
              {
                  DataSnapshot results = task.Result;

                  if (results != null)
                  {
                      Debug.Log("Leaderboard is loaded with " + results.ChildrenCount + " rows");
                  }
                  else
                  {
                      Debug.Log("Leaderboard is loaded with snapshot null");
                  }

                  if (results != null && results.ChildrenCount > 0)
                  {
                      LeaderboardData data = new LeaderboardData();
                      data.mode = mode;
                      data.trackId = trackId;
                      List<LeaderboardScoreData> rows = new List<LeaderboardScoreData>((int)results.ChildrenCount);

                      foreach (DataSnapshot playerRowResult in results.Children)
                      {
                          // Players whose node lacks this key are skipped, so rows can be fewer
                          // than ChildrenCount.
                          if(playerRowResult.HasChild(innerKey))
                          {
                              DataSnapshot playerScoreResult = playerRowResult.Child(innerKey);
                              LeaderboardScoreData scoreData = JsonConvert.DeserializeObject<LeaderboardScoreData>(playerScoreResult.GetRawJsonValue());
                              rows.Add(scoreData);

                              if(!string.IsNullOrEmpty(playerId) && playerRowResult.Key == playerId)
                              {
                                  data.me = scoreData;
                              }
                          }
                      }

                      data.rows = rows;

                      // If the player is in the loaded rows the callback gets the data at once,
                      // without totalPlayers or myPlace; only a player outside them goes on to
                      // GetMineScore.
                      if(data.me == null && !string.IsNullOrEmpty(playerId))
                      {
                          GetMineScore(mode, trackId, data, callback);
                      }
                      else
                      {
                          callback.Invoke(data);
                      }
                  }
                  else
                  {
                      Debug.LogWarning("Leaderboard is empty");
                      // An empty or null result yields null rather than a LeaderboardData with no
                      // rows.
                      callback.Invoke(null);
                  }
              }
          }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>
    /// Reads leaderboard/{playerId}/{innerKey}; RequestLeaderboard calls it only with a non-empty
    /// player id. When a score is found it chains to GetTotalLeaderboardPlayers, otherwise it
    /// returns data as it is.
    /// </summary>
    public static void GetMineScore(int mode, int trackId, LeaderboardData data, Action<LeaderboardData> callback)
    {
        Debug.Log("GetMineScore");
        string playerId = string.Empty;
        if (user != null)
        {
            playerId = user.UserId;
        }

        if (!string.IsNullOrEmpty(playerId))
        {
            string innerKey = "_" + mode;

            if (trackId > 0)
                innerKey += "_" + trackId;

            FirebaseDatabase.DefaultInstance
              .RootReference.Child("leaderboard").Child(playerId).Child(innerKey).GetValueAsync().ContinueWith(task =>
              {
                  if (task.IsFaulted)
                  {
                      Debug.Log("Failed to GetMineScore");
                      callback.Invoke(data);
                  }
                  else if(task.IsCompleted)
                  {
                      Debug.Log("GetMineScore is copleted");
                      DataSnapshot playerScoreResult = task.Result;

                      // An empty raw JSON value means the player has no score for this key, so
                      // data goes back unchanged.
                      if(playerScoreResult != null  && !string.IsNullOrEmpty(playerScoreResult.GetRawJsonValue()))
                      {
                          LeaderboardScoreData scoreData = JsonConvert.DeserializeObject<LeaderboardScoreData>(playerScoreResult.GetRawJsonValue());

                          if(scoreData != null)
                          {
                              data.me = scoreData;
                              GetTotalLeaderboardPlayers(mode, trackId, data, callback);
                          }
                          else
                          {
                              callback.Invoke(data);
                          }
                      }
                      else
                      {
                          callback.Invoke(data);
                      }
                  }
              }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }

    /// <summary>
    /// Reads the stored player count under leaderboard_counts for the key and, when it parses as an
    /// integer, fills totalPlayers and the estimated myPlace.
    /// </summary>
    public static void GetTotalLeaderboardPlayers(int mode, int trackId, LeaderboardData data, Action<LeaderboardData> callback)
    {
        Debug.Log("GetTotalLeaderboardPlayers");
        string innerKey = "_" + mode;

        if (trackId > 0)
            innerKey += "_" + trackId;

        FirebaseDatabase.DefaultInstance
          .RootReference.Child("leaderboard_counts").Child(innerKey).GetValueAsync().ContinueWith(task =>
          {
              if (task.IsFaulted)
              {
                  Debug.Log("Failed to GetTotalLeaderboardPlayers");
                  callback.Invoke(data);
              }
              else if (task.IsCompleted)
              {
                  DataSnapshot playerCountResult = task.Result;

                  if (playerCountResult != null)
                  {
                      int count = 0;
                      // The raw JSON of a stored number is its digits, so a count of 250 reads as
                      // "250" and parses; anything else leaves totalPlayers and myPlace unchanged.
                      if (Int32.TryParse(playerCountResult.GetRawJsonValue(), out count))
                      {
                          data.totalPlayers = count;
                          data.myPlace = getPlayerPlace(data);
                      }

                      callback.Invoke(data);
                  }
                  else
                  {
                      callback.Invoke(data);
                  }
              }
          }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>
    /// Estimates a place beyond the loaded rows with a quadratic without constant term, tuned so
    /// score 0 maps to place totalPlayers, the row-0 score to place 100 and the score at index
    /// Count-10 to place 10. Needs at least 100 rows and a known own score; otherwise it returns 0.
    /// </summary>
    private static int getPlayerPlace(LeaderboardData data)
    {
        if (data.rows.Count >= 100 && data.me != null)
        {
            double x1 = data.rows[data.rows.Count - 10].Score;
            double x2 = data.rows[0].Score;
            double y = data.totalPlayers;

            // With x1 = 900, x2 = 100 and y = 1000: f1 = 990 / 720000 and f2 = 900 / 80000. For a
            // player score of 900 the curve gives 990, so the place is 1000 - 990 = 10; for a
            // score of 0 it gives 0, so the place is 1000.
            double f1 = (y - 10) / ((x1 - x2) * x1);
            double f2 = (y - 100) / ((x1 - x2) * x2);
            double a = f1 - f2;
            double b = f2 * x1 - f1 * x2;

            double playerScore = data.me.Score;

            // Ceiling rounds a fractional place up before the cast to int.
            double p = Math.Ceiling(y - (a * (playerScore * playerScore) + b * playerScore));

            return (int)p;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Reads the player's whole leaderboard node once, then updates two entries: the mode total "_"
    /// + mode when the new score beats it, and the mode/track entry when the new score is at least
    /// as high.
    /// </summary>
    public static void SaveScoreToLeaderboard(int mode, int trackId, LeaderboardScoreData data)
    {
        if (!ConnectedToFirebase || ConnectionType != 1) return;

        if (user != null)
        {
            string playerId = string.Empty;

            // Sets Username from ProfileData.Instance.PlayerData.PlayerName before the read
            // begins, so both entries are stored with the current player name.
            data.Username = ProfileData.Instance.PlayerData.PlayerName;
            playerId = user.UserId;
            string innerKey = "_" + mode;

            if (trackId > 0)
                innerKey += "_" + trackId;

            FirebaseDatabase.DefaultInstance.GetReference("leaderboard").Child(playerId).GetValueAsync().ContinueWith(task => {
                if (task.IsFaulted)
                {
                    Debug.LogError("Failed to load my score");
                }
                else if (task.IsCompleted)
                {
                    DataSnapshot result = task.Result;

                    //checking score for track mode
                    if (result != null)
                    {
                        Debug.Log("My score is loaded: " + result.ToString());

                        // The total is replaced only on a strictly higher score, or when no total
                        // exists yet.
                        if (result.HasChild("_" + mode))
                        {
                            LeaderboardScoreData totalResult = JsonConvert.DeserializeObject<LeaderboardScoreData>(result.Child("_" + mode).GetRawJsonValue());
                            Debug.Log("Total score: " + totalResult.Score);

                            if (totalResult.Score < data.Score)
                            {
                                SaveTotalScore(mode, data.Score, data, playerId);
                            }
                        }
                        else
                        {
                            SaveTotalScore(mode, data.Score, data, playerId);
                        }
                    }
                    else
                    {
                        Debug.Log("My score is empty");
                        SaveTotalScore(mode, data.Score, data, playerId);
                    }

                    //checking score for track/mode
                    if (result != null)
                    {
                        // For trackId 0 innerKey equals "_" + mode, so this check and the one
                        // above look at the same entry and both saves write the same path.
                        if (result.HasChild(innerKey))
                        {
                            LeaderboardScoreData currentTrackResult = JsonConvert.DeserializeObject<LeaderboardScoreData>(result.Child(innerKey).GetRawJsonValue());

                            // Unlike the total, an equal score also rewrites the track entry.
                            if (currentTrackResult.Score <= data.Score)
                            {
                                SaveScore(mode, trackId, data.Score, data, playerId);
                            }
                        }
                        else
                        {
                            SaveScore(mode, trackId, data.Score, data, playerId);
                        }
                    }
                    else
                    {
                        SaveScore(mode, trackId, data.Score, data, playerId);
                    }
                }
            });
        }
        else
        {
            Debug.Log("Firebase_controller User is null");
        }
    }

    /// <summary>
    /// Writes data, with Score set to score, to leaderboard/{playerId}/_{mode}; the same object is
    /// modified, so callers see the new Score afterwards.
    /// </summary>
    public static void SaveTotalScore(int mode, int score, LeaderboardScoreData data, string playerId)
    {
        if (!ConnectedToFirebase || ConnectionType != 1) return;

        data.Score = score;
        string json = JsonConvert.SerializeObject(data);

        FirebaseDatabase.DefaultInstance
                      .RootReference.Child("leaderboard").Child(playerId).Child("_" + mode).SetRawJsonValueAsync(json);
    }

    /// <summary>
    /// Writes to the mode/track entry, or to the plain mode entry when trackId is 0 or less,
    /// mirroring the key built elsewhere.
    /// </summary>
    public static void SaveScore(int mode, int trackId, int score, LeaderboardScoreData data, string playerId)
    {
        if (!ConnectedToFirebase || ConnectionType != 1) return;

        data.Score = score;
        string json = JsonConvert.SerializeObject(data);
        FirebaseDatabase.DefaultInstance
          .RootReference.Child("leaderboard").Child(playerId).Child(trackId > 0 ? "_" + mode + "_" + trackId : "_" + mode).SetRawJsonValueAsync(json);
    }

    /// <summary>
    /// Reads a one-time data node for the signed-in user, applies it when it has not been taken
    /// already, and then deletes the node.
    /// </summary>
    public static void CheckDynamicData(Action<UserDynamicData> callback)
    {
        if (!ConnectedToFirebase || ConnectionType != 1)
        {
            callback.Invoke(null);
            return;
        }

        Debug.Log("LoadingDynamicUserData");

        // Only used when the user is null, and in that branch the value is never read.
        string userId = UNITY_TEST_NAME;

        if (user != null)
        {
            userId = user.UserId;

            Debug.Log("DATABASE: " + (FirebaseDatabase.DefaultInstance.RootReference == null));

            FirebaseDatabase.DefaultInstance
                .RootReference.Child("usersDynamicData").Child(userId).GetValueAsync().ContinueWith(task => {
                    Debug.Log("TASK: " + (task == null));

                    if (task == null)
                    {
                        callback.Invoke(null);
                        return;
                    }

                    if (task.IsFaulted)
                    {
                        Debug.Log("TASK EXCEPTION: " + (task.Exception == null));

                        Debug.LogError("GetValueAsync is failed " + task.Exception.Message);
                        if(task.Exception.InnerExceptions != null)
                        {
                            foreach (Exception exception in task.Exception.InnerExceptions)
                            {
                                Debug.LogError(exception.Message);
                            }
                        }
                        callback.Invoke(null);
                    }
                    else if (task.IsCompleted)
                    {
                        Debug.Log("GetValueAsync is success");

                        DataSnapshot snapshot = task.Result;
                        UserDynamicData dynamicData = null;

                        Debug.Log("SNAPSHOT: " + (snapshot == null));

                        try
                        {
                            string json = snapshot.GetRawJsonValue();
                            Debug.Log(json);

                            dynamicData = JsonConvert.DeserializeObject<UserDynamicData>(json);

                            // Data that parses but is already taken is reported as null and not
                            // applied.
                            if (dynamicData != null && !dynamicData.IsAlreadyTaken())
                            {
                                dynamicData.ApplyData();
                            }
                            else
                            {
                                dynamicData = null;
                            }

                            // Deletion runs whether or not the data was applied, but is skipped
                            // when parsing throws because the exception jumps past it.
                            FirebaseDatabase.DefaultInstance
                              .RootReference.Child("usersDynamicData").Child(userId).RemoveValueAsync();
                        }
                        catch (Exception ex)
                        {
                            Debug.LogWarning("Error while parsing player data=" + ex.Message);
                        }

                        callback.Invoke(dynamicData);
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }
        else
        {
            Debug.Log("Firebase_controller User is null");
            callback.Invoke(null);
        }
    }

    /// <summary>
    /// Reports a finished tournament game to the server; winFlag is sent as 1 or 0, and only the
    /// player name is URL-escaped, since it is the one free-text value. Without a user, id and name
    /// are both sent empty.
    /// </summary>
    public static void CompleteTournamentGame(bool winFlag, int carId, float carStars, float opponentCarStars, Action<TournamentCompleteGameResponse> callback)
    {
        if (!ConnectedToFirebase)
        {
            callback.Invoke(null);
            return;
        }

        string id = string.Empty;
        string name = string.Empty;
        if (user != null)
        {
            id = user.UserId;
            if (ProfileData.Instance != null && ProfileData.Instance.PlayerData != null)
            {
                name = ProfileData.Instance.PlayerData.PlayerName;
            }
        }

        Debug.Log("complete track");

        string url = string.Format("https://game-functions.example/completeTournamentTrack?playerId={0}&winFlag={1}&carId={2}&carStars={3}&playerName={4}&opponentCarStars={5}",
            id,
            winFlag == true ? 1 : 0,
            carId,
            carStars,
            Uri.EscapeDataString(name ?? string.Empty),
            opponentCarStars);
        WWW www = new WWW(url);

        Instance.StartCoroutine(waitForResponse(www, callback));
    }

    /// <summary>
    /// Unlike the other requests, a missing connection or user yields a synthetic response with
    /// status "not_logged_in" instead of null.
    /// </summary>
    public static void GetTournamentData(Action<TournamentCompleteGameResponse> callback)
    {
        if (!ConnectedToFirebase || user == null)
        {
            TournamentCompleteGameResponse response = new TournamentCompleteGameResponse();
            response.status = "not_logged_in";

            callback.Invoke(response);
            return;
        }

        string id = string.Empty;
        if (user != null)
        {
            id = user.UserId;
        }

        Debug.Log("complete track");

        string url = string.Format("https://game-functions.example/getTournamentData?playerId={0}", id);
        WWW www = new WWW(url);

        Instance.StartCoroutine(waitForResponse(www, callback));
    }

    public static void GetTournamentLeaderboards(Action<TournamentLeaderboards> callback)
    {
        if (!ConnectedToFirebase)
        {
            callback.Invoke(null);
            return;
        }

        string url = string.Format("https://game-functions.example/getTournamentLeaderboard");
        WWW www = new WWW(url);

        Instance.StartCoroutine(waitForResponse(www, callback));
    }

    /// <summary>
    /// Invokes the callback exactly once per request: with default(T) on a request error, on a
    /// parse exception or on an empty body, and with the parsed object otherwise.
    /// </summary>
    private static IEnumerator waitForResponse<T>(WWW www, Action<T> callback)
    {
        Debug.Log("request " + www.url);
        yield return www;
        Debug.Log("request complete " + www.error + " " + www.text);

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("Error while loading: " + www.error);
            callback.Invoke(default(T));
            yield break;
        }

        T res = default(T);
        if (!string.IsNullOrEmpty(www.text))
        {
            try
            {
                // A body that is JSON null parses to null without throwing, so success can still
                // hand back null.
                res = JsonConvert.DeserializeObject<T>(www.text);
            }
            catch (Exception ex)
            {
                Debug.LogError("Error while parsing object: " + ex.Message);
                callback.Invoke(default(T));
                yield break;
            }
            
            callback.Invoke(res);
        }
        else
        {
            Debug.LogError("Empty response");
            callback.Invoke(default(T));
        }
    }

    /// <summary>
    /// Without a user the request goes out with an empty playerId.
    /// </summary>
    public static void RequestTournamentTrack(Action<TrackRecordComplete> callback)
    {
        if (!ConnectedToFirebase)
        {
            callback.Invoke(null);
            return;
        }

        string id = string.Empty;
        if (user != null)
        {
            id = user.UserId;
        }

        Debug.Log("tournament track");

        string url = string.Format("https://game-functions.example/getTournamentRecord?playerId={0}", id);
        WWW www = new WWW(url);

        Instance.StartCoroutine(waitForResponse(www, callback));
    }

    /// <summary>
    /// Has no connection check and is called from Start, so it runs before sign-in; it only needs
    /// Instance to be set.
    /// </summary>
    public static void GetWeekendOfferData()
    {
        string url = string.Format("https://game-functions.example/getWeekendOffer");
        WWW www = new WWW(url);
        
        Instance.StartCoroutine(waitForResponse<WeekendOffer>(www, onLoadWeekendOffer));
    }

    private static void onLoadWeekendOffer(WeekendOffer offer)
    {
        // Offers with no time left are ignored, leaving any previously stored offer in place.
        if(offer != null && offer.remainingTime > 0)
        {
            // remainingTime is taken as milliseconds from the local clock: 3600000 gives an
            // endTime one hour from now.
            offer.endTime = DateTime.Now.AddMilliseconds(offer.remainingTime);
            OffersButtonsController.WeekendOfferData = offer;
        }
    }
}
