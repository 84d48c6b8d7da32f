/*
 * Extends the race timer with per-race settings held by one static Instance: laps, trace type,
 * game type and the score and time UI. SetScoreCounter and SetUITimer must be called before
 * ShowFinishText, AddCar or UpdateLaps are used. The inherited timer Update stops in the
 * "showroom_test" scene because the component is disabled there.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using DG.Tweening;

using QuestSystem;

[System.Serializable]
public class LapsSystem
{
    public int MaxLap;
    public int СurrentLap = 1;
}

public class Regulation : CCounter
{
    #region Settings

    public static Regulation Instance;
    public LapsSystem LapSystem;

    private TypeTrace _typeTrace;
    private TypeGame _typeGame;

    private ScoreCounter UI_Score;
    private UITimeCounter UI_Time;

    private void Awake()
    {
        Instance = this;

        // This replaces any inspector value, so each new instance starts with MaxLap 0 and lap 1.
        LapSystem = new LapsSystem();

        SceneManager.sceneLoaded += onSceneLoaded;
    }
    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= onSceneLoaded;
    }
    private void onSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        this.enabled = scene.name != "showroom_test";
    }

    public void SetScoreCounter(ScoreCounter sc)
    {
        UI_Score = sc;
    }

    public void SetUITimer(UITimeCounter uit)
    {
        UI_Time = uit;
    }

    public void ShowFinishText() => UI_Time.ShowFinishText();

    public void AddCar(Rigidbody rb)
    {
        UI_Time.rigidbodyCar.Add(rb);
    }

    public void SetTypeTrace(int type)
    {
        _typeTrace = (TypeTrace)type;
    }

    public TypeTrace GetTypeTrace()
    {
        return _typeTrace;
    }

    public void SetTypeGame(int type)
    {
        _typeGame = (TypeGame)type;
    }

    public TypeGame GetTypeGame()
    {
        return _typeGame;
    }

    public void UpdateLaps()
    {
        // The localized "ingame_laps" format receives the current lap and the maximum lap as its
        // two arguments.
        UI_Score.Laps = string.Format(Localizator.Get("ingame_laps"), Instance.LapSystem.СurrentLap, Instance.LapSystem.MaxLap);
        UI_Score.TextLaps.text = UI_Score.Laps;
    }

    #endregion
}
