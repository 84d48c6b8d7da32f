/*
 * Applies saved graphics settings once at startup and keeps the object across scene loads. Devices
 * reporting 1200 MB of memory or less are forced to quality level 0, which is also saved. Smoke
 * particles are disabled when smokeSetting is 0, and the frame rate is capped at 30 or 60 by
 * 30FPSSetting.
 */
using UnityEngine;

public class QualityManager : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(this);
        
        Debug.Log("System memory size: " + SystemInfo.systemMemorySize);
        
        var level = PlayerPrefs.GetInt("indexQuality", 1);
        if (SystemInfo.systemMemorySize <= 1200)
        {
            PlayerPrefs.SetInt("indexQuality", 0);
            level = 0;
        }

        SetQualityLevel(level);

        RCC_Settings.Instance.dontUseAnyParticleEffects = PlayerPrefs.GetInt("smokeSetting", 1) == 0 ? true : false;

        var fps = PlayerPrefs.GetInt("30FPSSetting", 0) == 1;
        Application.targetFrameRate = fps ? 30 : 60;

        Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;
    }

    public static void SetQualityLevel(int level)
    {
        switch(level)
        {
            case 0: // LOW
                break;

            case 1: // STANDART
                break;

            case 2: // HIGH
                break;
        }

        QualitySettings.SetQualityLevel(level);
    }
}
