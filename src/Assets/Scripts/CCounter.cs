/*
 * Runs a frame-driven race stopwatch and turns elapsed time into a score. Times holds minutes,
 * seconds and milliseconds, and DateTimes adds days and hours. While IsTimeStart is set, CCounter
 * adds each frame's time in Update, splits the total into Min, Sec and mSec, raises static change
 * events, and stops at MaxTime. Initialize must run first so the limit is known. The score methods
 * subtract a time from MaxTime and scale the rest by MSecToScoreValue.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using DG.Tweening;
using MyClassLib;
using I2.Loc;
using Analytics = MyClassLib.Analytics;

[Serializable]
public class Times
{
    public int minutes;
    public int seconds;
    public int mSeconds;

    /// <summary>
    /// The int casts truncate float arguments toward zero. The parameter order is milliseconds,
    /// seconds, minutes.
    /// </summary>
    public Times(float mSeconds, float seconds, float minutes)
    {
        this.mSeconds = (int)mSeconds;
        this.seconds = (int)seconds;
        this.minutes = (int)minutes;
    }

    public int totalSeconds()
    {
        return (seconds + (minutes * 60));
    }

    public int totalMSeconds()
    {
        // Example: 1 minute, 2 seconds and 300 ms give 300 + 2000 + 60000 = 62300.
        return mSeconds + seconds * 1000 + (minutes * 60 * 1000);
    }

}

public class DateTimes : Times
{
    public int Days;
    public int Hours;

    public DateTimes(int days, int hours, float mSeconds, float seconds, float minutes) : base(mSeconds, seconds, minutes)
    {
        this.Days = days;
        this.Hours = hours;
    }

    public int totalMinutes()
    {
        return minutes + ((Hours * 60) + (Days * 24 * 60));
    }

    public int totalHours()
    {
        return Hours + (Days * 24);
    }

    /// <summary>
    /// Each field is overwritten with the matching TimeSpan component, so the result reflects only
    /// timeSpan and not the earlier values.
    /// </summary>
    public void Add(TimeSpan timeSpan)
    {
        Days = timeSpan.Days;
        Hours = timeSpan.Hours;
        mSeconds = timeSpan.Milliseconds;
        seconds = timeSpan.Seconds;
        minutes = timeSpan.Minutes;
    }
}

public class CCounter : MonoBehaviour
{
    /// <summary>
    /// These static events are shared by every CCounter instance, and subscribers receive the new
    /// component value.
    /// </summary>
    public static event Action<int> onChangedMinutes;
    public static event Action<int> onChangedSeconds;
    public static event Action<int> onChangedMSeconds;
    
    public Times MaxTime;
    private float totalMSec;
    /// <summary>
    /// Initialize sets this limit from MaxTime. While it is still 0, the first running Update frame
    /// reaches the finish branch.
    /// </summary>
    private float maxMSec;
    public bool IsTimeStart;
    public bool IsTimeFinish;

    int mSec;
    int Sec;
    int Min;

    public void Initialize()
    {
        maxMSec = TotalMSec(MaxTime.minutes, MaxTime.seconds, MaxTime.mSeconds);
    }


    public string GetTimeText()
    {
        // mSec / 10 gives hundredths of a second: Min 1, Sec 5 and mSec 347 produce "01:05:34".
        return $"{(Min.ToString("00"))}:{(Sec.ToString("00"))}:{(mSec / 10).ToString("00")}";
    }

    public int TotalMSec(int Min, int Sec, int mSec)
    {
        return ((60 * Min) + Sec) * 1000 + mSec;
    }

    public float MSecToScoreValue;
    public float DriftToScoreValue;
    public int ComboToScoreValue;

    public int GetTimeScore()
    {
        // Example: a MaxTime of 2:00.000 is 120000 ms, so after 90000 ms with MSecToScoreValue 0.1
        // the score is 3000. A time above MaxTime gives a negative score.
        return (int)((TotalMSec(MaxTime.minutes, MaxTime.seconds, MaxTime.mSeconds) - TotalMSec(Min, Sec, mSec)) * MSecToScoreValue);
    }
    public int GetTimeScore(int msecs)
    {
        return (int)((TotalMSec(MaxTime.minutes, MaxTime.seconds, MaxTime.mSeconds) - msecs) * MSecToScoreValue);
    }
    public int GetTimeScore(Times dataTime)
    {
        return (int)((TotalMSec(MaxTime.minutes, MaxTime.seconds, MaxTime.mSeconds) - TotalMSec(dataTime.minutes, dataTime.seconds, dataTime.mSeconds)) * MSecToScoreValue);
    }

    public Times GetTime()
    {
        return new Times(mSec, Sec, Min);
    }

    public void TimerStop()
    {
        mSec = 0;
        Sec = 0;
        Min = 0;
        totalMSec = 0;
        IsTimeStart = false;
        IsTimeFinish = false;
    }

    public void TimerPause()
    {
        IsTimeStart = false;
        IsTimeFinish = false;
    }

    private void Update()
    {
        // The counter does nothing when no Regulation instance exists or when the game type is one
        // of those listed.
        if (Regulation.Instance == null || Regulation.Instance.GetTypeGame() == TypeGame.NONE || Regulation.Instance.GetTypeGame() == TypeGame.BET_DRIFT_GOLD || Regulation.Instance.GetTypeGame() == TypeGame.BET_DRIFT || Regulation.Instance.GetTypeGame() == TypeGame.TRAINING_DRIFT || Regulation.Instance.GetTypeGame() == TypeGame.LEAGUE)
        {
            return;
        }

        if (IsTimeStart)
        {
            totalMSec += Time.deltaTime * 1000;

            // Seconds and minutes are recomputed from the total each frame rather than
            // incremented. Example: 65432 ms gives newSec 65, Sec 5, newMin 1 and mSec 432.
            int newSec = Mathf.FloorToInt(totalMSec / 1000);
            if (newSec != Sec)
            {
                Sec = newSec % 60;
                if (onChangedSeconds != null)
                {
                    onChangedSeconds(Sec);
                }
            }

            int newMin = Mathf.FloorToInt(newSec / 60f);
            if (newMin != Min)
            {
                Min = newMin;
                if (onChangedMinutes != null)
                {
                    onChangedMinutes(Min);
                }
            }

            mSec = (int)totalMSec % 1000;
            if (onChangedMSeconds != null)
            {
                onChangedMSeconds(mSec);
            }

            // On reaching the limit, the display is clamped to MaxTime before SideInspector.Finish
            // is called, so GetTime and GetTimeScore report exactly MaxTime.
            if (maxMSec <= totalMSec)
            {
                IsTimeStart = false;
                Min = MaxTime.minutes;
                mSec = MaxTime.mSeconds;
                Sec = MaxTime.seconds;
                SideInspector.Finish();
            }
        }

        // This is checked after the running block, so the frame in which IsTimeFinish is set still
        // adds its time before the flag is cleared.
        if (IsTimeFinish)
        {
            IsTimeStart = false;
            IsTimeFinish = false;
        }
    }
}
