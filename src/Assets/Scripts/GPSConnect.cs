/*
 * Signs the player in to Google Play Games through Unity's Social API and passes the resulting ID
 * token and server auth code to FirebaseController.CheckDependencesAndAuth. When it goes on
 * without an account, it passes empty strings instead. Connect uses the instance registered in
 * Start, so Start must run before Connect is called. Authenticate races the sign-in callback
 * against the 12 second waitForAuth timer. The static flags checking and alreadyStarted keep a
 * second attempt from starting while one is pending, and make a callback that arrives after the
 * timeout do nothing.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GPSConnect : MonoBehaviour
{
  private static GPSConnect Instance;
  private Coroutine waitCor;
  private static bool alreadyStarted;
  private static bool checking;

  /// <summary>
  /// Only the presence of the key counts, not its stored value. Setting false deletes the key, so
  /// the getter then returns false again.
  /// </summary>
  public static bool DontAskForAuthAgain
  {
    get
    {
      bool hasKey = PlayerPrefs.HasKey("GPSLogoutPressed");
      Debug.Log("Get DontAskForAuthAgain=" + hasKey);
      return hasKey;
    }
    set
    {
      Debug.Log("Set DontAskForAuthAgain=" + value);
      if (value)
        PlayerPrefs.SetInt("GPSLogoutPressed", 1);
      else
        PlayerPrefs.DeleteKey("GPSLogoutPressed");
    }
  }

  /// <summary>
  /// Backed by PlayerPrefs, so the value survives restarts. The getter returns an empty string when
  /// nothing has been stored yet.
  /// </summary>
  private static string idTokenSaved
  {
    get
    {
      return PlayerPrefs.GetString("y34tn8c34y");
    }
    set
    {
      PlayerPrefs.SetString("y34tn8c34y", value);
    }
  }

  private static string serverTokenSaved
  {
    get
    {
      return PlayerPrefs.GetString("trh4hy45y56");
    }
    set
    {
      PlayerPrefs.SetString("trh4hy45y56", value);
    }
  }

  private void Start()
  {
    GPSConnect.Instance = this;
  }

  public static void Connect()
  {
    Debug.Log("Authenticate GPSConnect connect");
    // Reset on every Connect, so a timeout from an earlier attempt does not block the callback of
    // this one.
    GPSConnect.alreadyStarted = false;
    if (!GPSConnect.DontAskForAuthAgain)
    {
      Debug.Log("Authenticate GPSConnect start connecting");
      // Requests an ID token, a server auth code without forced refresh, and the profile scope.
      // The callback reads the first two of these.
      PlayGamesPlatform.InitializeInstance(new PlayGamesClientConfiguration.Builder().AddOauthScope("profile").RequestServerAuthCode(false).RequestIdToken().Build());
      PlayGamesPlatform.DebugLogEnabled = false;
      PlayGamesPlatform.Activate();
      GPSConnect.Instance.StartCoroutine(GPSConnect.Instance.Authenticate());
    }
    else
    {
      Debug.Log("Authenticate GPSConnect Go without google play account");
      FirebaseController.CheckDependencesAndAuth(string.Empty, string.Empty);
    }
  }

  private IEnumerator Authenticate()
  {
    Debug.Log("Authenticate starts");
    yield return new WaitForEndOfFrame();
    yield return new WaitForEndOfFrame();
    if (!GPSConnect.checking)
    {
      GPSConnect.checking = true;
      // The timer is started and stored before the sign-in call, so the callback can stop it even
      // if it fires at once.
      this.waitCor = this.StartCoroutine(this.waitForAuth());
      Social.localUser.Authenticate(success =>
      {
        GPSConnect.checking = false;
        if (this.waitCor != null)
          this.StopCoroutine(this.waitCor);
        // True only when waitForAuth has already fired and continued without an account.
        // Proceeding here too would call Firebase a second time.
        if (GPSConnect.alreadyStarted)
        {
          Debug.Log("Authenticate FirebaseController already started, dont use google account");
        }
        else
        {
          if (success)
          {
            Debug.Log("Authenticate. Social.localUser.Authenticate SUCCESS.");
            string idToken = PlayGamesPlatform.Instance.GetIdToken();
            Debug.Log("Authenticate. GetIdToken completed.");
            string serverAuthCode = PlayGamesPlatform.Instance.GetServerAuthCode();
            Debug.Log("Authenticate. GetServerAuthCode completed.");
            ProfileData.Instance.PlayerData._PlayerName = Social.localUser.userName;
            // When either token is missing, the last saved pair is used instead. That pair is
            // empty strings if no sign-in has ever returned both.
            if (string.IsNullOrEmpty(idToken) || string.IsNullOrEmpty(serverAuthCode))
            {
              Debug.LogError("Authenticate. idToken or accessToken is null. Go without firebase auth");
              FirebaseController.CheckDependencesAndAuth(GPSConnect.idTokenSaved, GPSConnect.serverTokenSaved);
            }
            else
            {
              // Only a complete pair is stored, so a later sign-in that returns no tokens can fall
              // back to it.
              GPSConnect.idTokenSaved = idToken;
              GPSConnect.serverTokenSaved = serverAuthCode;
              FirebaseController.CheckDependencesAndAuth(idToken, serverAuthCode);
            }
          }
          else
          {
            Debug.LogError("Authenticate. Social.localUser.Authenticate fail, message:");
            FirebaseController.CheckDependencesAndAuth(string.Empty, string.Empty);
          }
        }
      });
    }
    else
      Debug.LogError("Authenticate GPSConnect already checking");
  }

  private IEnumerator waitForAuth()
  {
    Debug.Log("Authenticate wait for auth start");
    yield return new WaitForSeconds(12f);
    // Set before continuing, so a sign-in callback that arrives late is ignored. Clearing checking
    // lets a new Authenticate start.
    GPSConnect.alreadyStarted = true;
    GPSConnect.checking = false;
    Debug.Log("Authenticate start without google play account");
    FirebaseController.CheckDependencesAndAuth(string.Empty, string.Empty);
  }
}
