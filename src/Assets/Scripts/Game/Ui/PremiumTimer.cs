/*
 * Shows the remaining premium time as days, hours and minutes. A coroutine refreshes it once a
 * minute; Check restarts that coroutine, and the text is cleared when premium is inactive or has
 * ended.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PremiumTimer : MonoBehaviour
{
    private static PremiumTimer Instance = null;

    [SerializeField]
    private Text timerText;

    /// <summary>
    /// Argument 3 is the localized label; arguments 0, 1 and 2 are days, hours and minutes.
    /// </summary>
    private string timerFormat = "{3}: {0}:{1}:{2}";

    void Awake()
    {
        Instance = this;
        check();
    }

    public static void Check()
    {
        if (Instance != null)
        {
            Instance.check();
        }
    }

    private void check()
    {
        if (!PremiumController.IsActive)
        {
            timerText.text = string.Empty;
            return;
        }
        StopAllCoroutines();
        StartCoroutine(updateTimer());
    }

    IEnumerator updateTimer()
    {
        while (true)
        {
            long timeLeft = ProfileData.Instance.PlayerData.PremiumEndTime - DateTime.UtcNow.Ticks;
            if (timeLeft < 0)
            {
                timerText.text = string.Empty;
                yield break;
            }

            // The end time is compared with the current UTC ticks: 90,061 seconds left give 1501
            // minutes, 25 hours and 1 day, shown as 01:01:01.
            long seconds = timeLeft / TimeSpan.TicksPerSecond;
            long minutes = seconds / 60;
            long hours = minutes / 60;
            long days = hours / 24;

            timerText.text = string.Format(timerFormat, days.ToString("00"), (hours % 24).ToString("00"), (minutes % 60).ToString("00"), Localizator.Get("premium"));
            yield return new WaitForSeconds(60f);
        }
    }
}
