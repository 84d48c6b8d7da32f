/*
 * Drives the race timer display. It registers with Regulation and mirrors the CCounter change
 * events into CurrentTimes and the three text fields. Start loads the track's time limit,
 * initializes Regulation and shows the limit. After one second it runs the start sequence, unless
 * the trace is a tutorial, in which case TutorialStart runs it. The start sequence freezes the
 * listed rigidbodies during the start animation, releases them after three seconds, and after
 * about one more second hides the start text and marks the timer as started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UITimeCounter : MonoBehaviour {
    public static UITimeCounter Instance;

    public Text StartTimer;
    public Text CurrentTimerTextMinutes;
    public Text CurrentTimerTextSeconds;
    public Text CurrentTimerTextMSeconds;
    public Text TimerText;
    public List<Rigidbody> rigidbodyCar;
    private RCC_CarControllerV3 contrSpeed;

    /// <summary>
    /// Scaled by 0.33 in AnimStart, giving a 0.99 second wait.
    /// </summary>
    private float startTime = 3.0f;

    private TimeCount CurrentTimes;
    private TimeCount MaxTimes;


    [SerializeField]
    private Animator startAnimation;
    [SerializeField]
    private Animator finishAnimation;
    private Times TempTimes;

    /// <summary>
    /// Builds a fresh Times from the live counts, passed in the order milliseconds, seconds,
    /// minutes.
    /// </summary>
    public Times TotalTimes
    {
        get
        {
            return new Times(CurrentTimes.mSeconds, CurrentTimes.seconds, CurrentTimes.minutes);
        }
    }

    private bool IsStarted
    {
        get
        {
            return Regulation.Instance.IsTimeStart;
        }
        set
        {
            Regulation.Instance.IsTimeStart = value;
        }
    }

    public void TutorialStart() {
        StartCoroutine(AnimStart());
    }

    private void Awake()
    {
        Instance = this;
        Regulation.Instance.SetUITimer(this);
        // The list is emptied here, so other code must add the car bodies before AnimStart runs.
        rigidbodyCar = new List<Rigidbody>();
        CCounter.onChangedMinutes += onChangedMinutes;
        CCounter.onChangedMSeconds += onChangedMSeconds;
        CCounter.onChangedSeconds += onChangedSeconds;
    }

    private void onChangedMinutes(int m) {
        CurrentTimes.minutes = m;
        CurrentTimerTextMinutes.text = m.ToString("00");
    }

    /// <summary>
    /// The full millisecond value is stored, but the display divides by 10 to show two digits: 457
    /// shows as 45.
    /// </summary>
    private void onChangedMSeconds(int m) {
        CurrentTimes.mSeconds = m;
        m /= 10;
        CurrentTimerTextMSeconds.text = m.ToString("00");
    }

    private void onChangedSeconds(int s) {
        CurrentTimes.seconds = s;
        CurrentTimerTextSeconds.text = s.ToString("00");
    }

    /// <summary>
    /// The CCounter events are static, so removing the handlers here keeps them from calling into a
    /// destroyed object.
    /// </summary>
    private void OnDestroy() {
        CCounter.onChangedMinutes -= onChangedMinutes;
        CCounter.onChangedMSeconds -= onChangedMSeconds;
        CCounter.onChangedSeconds -= onChangedSeconds;
    }

    IEnumerator Start()
    {
        CurrentTimes = new TimeCount();
        Regulation.Instance.MaxTime = GameData.Instance.GameDataBase.GetTraceById(Singleton<GameManager>.Instance.CurrentTraceId).MaxTime;
        Regulation.Instance.UpdateLaps();
        Regulation.Instance.Initialize();
        TimerText.text = string.Format("{0}:{1}:{2}", TimeToString(Regulation.Instance.MaxTime.minutes), TimeToString(Regulation.Instance.MaxTime.seconds), TimeToString(Regulation.Instance.MaxTime.mSeconds));
        yield return new WaitForSeconds(1f);
        if (!QuestSystem.QuestManager.Instance.IsTraceTutorial)
        {
            StartCoroutine(AnimStart());
        }
    }
    public IEnumerator AnimStart()
    {

        foreach (var rigid in rigidbodyCar)
        {
            // Lets the cars move only vertically and stops them from turning about Y until the
            // start animation finishes.
            rigid.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY;
        }

        startAnimation.SetTrigger("Go");
        yield return new WaitForSeconds(3f);

        foreach (var rigid in rigidbodyCar)
        {
            rigid.constraints = RigidbodyConstraints.None;
        }

        contrSpeed = (RCC_CarControllerV3)FindObjectOfType(typeof(RCC_CarControllerV3));


        yield return new WaitForSeconds(startTime * 0.33f);
        StartTimer.enabled = false;
        IsStarted = true;
    }

    public void AnimFinish()
    {
        finishAnimation.SetTrigger("Go");
    }

    /// <summary>
    /// Keeps at most the first two characters of the number's string form. Values below 10 get a
    /// leading zero: 7 or 7.5 gives "07". Larger values give their first two characters: 45 gives
    /// "45" and 123 gives "12".
    /// </summary>
    static string TimeToString(float timeType)
    {
        char[] val = timeType.ToString().ToCharArray();
        return timeType < 10 ? "0" + val[0] : (string.Empty + val[0] + val[1]);
    }

    public void ShowFinishText()
    {
        finishAnimation.SetTrigger("Go");
        Debug.Log("finish");
    }
}

/// <summary>
/// Plain holder for the live minute, second and millisecond counts that the CCounter handlers
/// write; created in Start.
/// </summary>
public class TimeCount
{
    public float mSeconds;
    public float seconds;
    public float minutes;
    public TimeCount()
    {

    }

}
