/*
 * Startup scene that waits for Android READ_EXTERNAL_STORAGE permission before loading the
 * Initialization scene. The Start coroutine requests the permission once if needed, then polls
 * every quarter second while a permission panel is shown. The panel's OK and settings buttons call
 * onClick_permission and onClick_settings, and clicksCount decides which of them appears. Once the
 * permission is granted, the next scene loads in the background and activates about a second after
 * it reaches 90 percent.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FirstSceneManager : MonoBehaviour
{
    [SerializeField]
    private GameObject settingsButton;
    [SerializeField]
    private GameObject okButton;
    [SerializeField]
    private GameObject permissionRequiredView;

    private int clicksCount = 0;

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(.1f);

        var isPermitted = UniAndroidPermission.IsPermitted(AndroidPermission.READ_EXTERNAL_STORAGE);
        var shouldShow = false;
        if (!isPermitted)
        {
            Debug.Log("not permitted");
            // This automatic request also increments clicksCount, so it counts as the first click.
            onClick_permission();
            yield return new WaitForSeconds(.25f);
        }
        yield return null;
        
        Debug.Log("Start check permission");
        isPermitted = UniAndroidPermission.IsPermitted(AndroidPermission.READ_EXTERNAL_STORAGE);
        Debug.Log($"End check permission={isPermitted}");
        
        if (!isPermitted)
        {
            permissionRequiredView.SetActive(true);
            // The only exit from this loop is a granted permission; Escape, handled in Update, can
            // still quit the app.
            while (!isPermitted)
            {
                // After more than one request, Android's rationale flag decides between the
                // buttons: a false flag means another request may not show a dialog, so the
                // settings button replaces OK.
                if (clicksCount > 1)
                {
                    shouldShow = shouldShowRequestPermissionRationale();
                    okButton.SetActive(shouldShow);
                    settingsButton.SetActive(!shouldShow);
                }
                else
                {
                    okButton.SetActive(true);
                    settingsButton.SetActive(false);
                }
                yield return new WaitForSeconds(.25f);
                
                Debug.Log("Start check permission 2");
                isPermitted = UniAndroidPermission.IsPermitted(AndroidPermission.READ_EXTERNAL_STORAGE);
                Debug.Log($"End check permission 2={isPermitted}");
                if (isPermitted)
                {
                    permissionRequiredView.SetActive(false);
                }
            }
        }

        yield return new WaitForSeconds(.25f);

        var scene = SceneManager.LoadSceneAsync("Initialization");
        // With activation held, progress stops at 0.9 until allowSceneActivation is set true,
        // which is why the wait loop checks for 0.9.
        scene.allowSceneActivation = false;
        while (scene.progress < 0.9f)
        {
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        scene.allowSceneActivation = true;
    }

    public void onClick_permission()
    {
        clicksCount++;
        // Both callbacks are empty; the coroutine finds the result by polling IsPermitted.
        UniAndroidPermission.RequestPremission
        (
            AndroidPermission.READ_EXTERNAL_STORAGE,
            () => { },
            () => { }
        );
    }

    private bool shouldShowRequestPermissionRationale()
    {
        Debug.Log("start shouldShowRequestPermissionRationale");
        // The using declarations release the JNI references when the method returns.
        using var unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        using var compatClass = new AndroidJavaClass("android.support.v4.app.ActivityCompat");
        var result = compatClass.CallStatic<bool>("shouldShowRequestPermissionRationale", currentActivity, UniAndroidPermission.GetPermittionStr(AndroidPermission.READ_EXTERNAL_STORAGE));
        Debug.Log($"shouldShowRequestPermissionRationale resul={result}");
        return result;
    }

    public void onClick_settings()
    {
        // Any JNI failure, for example when not running on Android, is logged instead of thrown.
        try
        {
            using (AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    // Builds a "package:" URI for this app and opens its application details
                    // settings screen.
                    string packageName = currentActivity.Call<string>("getPackageName", new object[0]);
                    using (AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri"))
                    {
                        using (AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("fromParts", new object[]
                        {
                            "package",
                            packageName,
                            null
                        }))
                        {
                            using (AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", new object[]
                            {
                                "android.settings.APPLICATION_DETAILS_SETTINGS",
                                uriObject
                            }))
                            {
                                intentObject.Call<AndroidJavaObject>("addCategory", new object[]
                                {
                                    "android.intent.category.DEFAULT"
                                });
                                intentObject.Call<AndroidJavaObject>("setFlags", new object[]
                                {
                                    268435456
                                });
                                currentActivity.Call("startActivity", new object[] {
                                    intentObject
                                });
                            }
                        }
                    }
                }
            }
        }
        catch (Exception exception)
        {
            UnityEngine.Debug.LogException(exception);
        }
    }

    private void Update()
    {
        // GetKey is true on every frame the key is held, so the first of those frames quits.
        if (Input.GetKey(KeyCode.Escape))
        {
            onClick_exit();
        }
    }

    public void onClick_exit()
    {
        Application.Quit();
    }
}
