// Stand-in for UniAndroidPermission (AndroidPermission, UniAndroidPermission): every permission is granted and the allow callback is called.
using System;

public enum AndroidPermission
{
    READ_EXTERNAL_STORAGE
}

public class UniAndroidPermission
{
    public static bool IsPermitted(AndroidPermission permission)
    {
        return true;
    }

    public static string GetPermittionStr(AndroidPermission permission)
    {
        return "android.permission." + permission;
    }

    public static void RequestPremission(AndroidPermission permission, Action onAllow = null, Action onDeny = null)
    {
        UnityEngine.Debug.Log("Permission granted: " + GetPermittionStr(permission));
        onAllow?.Invoke();
    }
}
