/*
 * Keeps the iOS counterpart of GPSConnect's state: a shared opt-out flag, a saved user id and a
 * registered instance. waitForAuth is a 12 second fallback that marks the attempt as timed out and
 * calls FirebaseController.AuthToken with an empty string.
 */
using System.Collections;
using UnityEngine;

public class IOSConnect : MonoBehaviour
{
  private static IOSConnect Instance;
  private Coroutine waitCor;
  private static bool alreadyStarted;
  private static bool checking;

  /// <summary>
  /// Uses the same PlayerPrefs key as GPSConnect.DontAskForAuthAgain, so setting it through either
  /// class changes both.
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
  /// Stored in PlayerPrefs. The getter returns an empty string until a value has been saved.
  /// </summary>
  private static string userIdSaved
  {
    get
    {
      return PlayerPrefs.GetString("3oi4uy5fn");
    }
    set
    {
      PlayerPrefs.SetString("3oi4uy5fn", value);
    }
  }

  private void Awake()
  {
    IOSConnect.Instance = this;
  }

  public static void Connect()
  {
  }

  private IEnumerator Authenticate()
  {
    Debug.Log("Authenticate starts");
    yield return new WaitForEndOfFrame();
    yield return new WaitForEndOfFrame();
  }

  private IEnumerator waitForAuth()
  {
    Debug.Log("Authenticate wait for auth start");
    yield return new WaitForSeconds(12f);
    IOSConnect.alreadyStarted = true;
    IOSConnect.checking = false;
    Debug.Log("Authenticate start without google play account");
    FirebaseController.AuthToken(string.Empty);
  }
}
