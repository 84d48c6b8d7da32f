using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Per-race drift scoring. A combo collects speed-based points and is banked once ComboTime passes
/// with no drifting.
/// </summary>
public class ScoreCounter : MonoBehaviour
{
    public static ScoreCounter Instance;

    public Text TextTotalScore;
    public Text TextScore;
    public Text TextCombo;
    public Text TextOpponentScore;
    public Text TextLaps;
    public string Laps;
    public GameObject NoGoodSideDialog;
    public bool NewWay;
    public RCC_CarControllerV3 _controller;

    public float ComboTime = 2f;
    public int _scoreCounter;
    public int maxCombo;

    private int totalScore;
    private int opponentScore;
    private int combo;
    private float driftScore;
    private float pauseTime;
    private bool drifting;
    private bool finished;

    private void Awake()
    {
        Instance = this;
        Regulation.Instance.SetScoreCounter(this);
    }

    private void Start()
    {
        TextTotalScore.text = string.Format(Localizator.Get("ingame_totalscore_numb"), totalScore);
    }

    private void Update()
    {
        // The car may spawn after this Awake, so the controller is looked up every frame until it
        // is found.
        if (_controller == null && GameManager.Instance.CurrentCar != null)
            _controller = GameManager.Instance.CurrentCar.GetComponent<RCC_CarControllerV3>();
        if (finished || _controller == null)
            return;

        // An active wrong-side dialog throws away the pending combo without banking it.
        if (NoGoodSideDialog.activeSelf && combo > 0)
        {
            cancelDrift();
        }
        else if (_controller.driftingNow)
        {
            // Combo counts drift starts and rises only on the change from not drifting to
            // drifting.
            if (!drifting)
            {
                drifting = true;
                combo++;
                maxCombo = Mathf.Max(maxCombo, combo);
                TextCombo.text = string.Format(Localizator.Get("ingame_combo"), combo);
            }
            pauseTime = 0f;
            // Example: speed 100, dt 0.02 and DriftToScoreValue 0.5 add 1 point. The fraction
            // stays in driftScore, and the shown score is truncated.
            driftScore += _controller.speed * Time.deltaTime * Regulation.Instance.DriftToScoreValue;
            _scoreCounter = (int)driftScore;
            TextScore.text = string.Format(Localizator.Get("ingame_score"), _scoreCounter);
        }
        else if (combo > 0)
        {
            drifting = false;
            pauseTime += Time.deltaTime;
            // pauseTime resets on every drifting frame, so a combo ends only after ComboTime
            // seconds without any drift (2 by default).
            if (pauseTime >= ComboTime)
            {
                addDriftScore();
                QuestSystem.QuestManager quest = QuestSystem.QuestManager.Instance;
                if (quest != null && quest.IsTraceTutorial && !quest.QuestBriefPanel.Panel.activeSelf)
                {
                    if (quest.TutorialUltimatum(GameManager.Instance.CurrentTutorial))
                        quest.CompleteTutorial();
                    else
                        quest.RestartTutorial();
                }
            }
        }
    }

    private void addDriftScore()
    {
        // Example: counter 400, combo 3 and ComboToScoreValue 50 give 400 + 2*50 = 500. A single
        // drift earns no bonus.
        int score = _scoreCounter + (combo - 1) * Regulation.Instance.ComboToScoreValue;
        totalScore += score;
        InputScaner.WriteScore(score);
        TextTotalScore.text = string.Format(Localizator.Get("ingame_totalscore_numb"), totalScore);
        resetDrift();
    }

    private void cancelDrift()
    {
        TextScore.text = Localizator.Get("ingame_drift_canceled");
        resetDrift();
    }

    private void resetDrift()
    {
        driftScore = 0f;
        _scoreCounter = 0;
        combo = 0;
        pauseTime = 0f;
        drifting = false;
    }

    public int GetTotalScore()
    {
        return totalScore;
    }

    public void SetTotalScore(int score)
    {
        totalScore = score;
    }

    public static int GetBestCombo()
    {
        return Instance.maxCombo;
    }

    /// <summary>
    /// Banks any pending combo, then stops Update from scoring. Instance must already exist.
    /// </summary>
    public static void Finish()
    {
        if (Instance.combo > 0)
            Instance.addDriftScore();
        Instance.finished = true;
    }

    /// <summary>
    /// Adds to the running opponent total rather than replacing it.
    /// </summary>
    public static void SetOpponentDriftScore(int score)
    {
        Instance.opponentScore += score;
        Instance.TextOpponentScore.text = string.Format(Localizator.Get("ingame_totalscore_numb"), Instance.opponentScore);
    }
}
