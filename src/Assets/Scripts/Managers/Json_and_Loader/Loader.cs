/*
 * Routes scene changes through an intermediate "Loading" scene. Callers store the target in
 * GameManager.CurrentSceneName and load LOADING_SCENE; that scene's Loader shows the matching
 * loading screen and loads the target asynchronously. startLoading maps a trace id to a track
 * scene and sets the track direction in Regulation. LoadGarage resets the play type to menu. In
 * the Loading scene, Awake picks the background and Start begins AsyncLoad. During an active
 * tutorial, the garage and the first track open a dialogue after one second. SetType converts a
 * numeric game type into GameManager's play type and Regulation's game type.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using QuestSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Loader : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened Loader.
    /// </summary>
    public static Loader Instance;

    public const string PRELOAD_SCENE = "Preload";
    public const string INITIALIZATION = "Initialization";
    public const string LOADING_SCENE = "Loading";
    public const string GARAGE_SCENE = "showroom_test";
    public const string TRACK1_SCENE = "My_";
    public const string TRACK2_SCENE = "Track_Barja_001";
    public const string TRACK3_SCENE = "Track_Aquarium";
    public const string TRACK4_SCENE = "Stadium";
    public const string TRACK5_SCENE = "Track_SF";
    public const string TRACK6_SCENE = "trace_Serpantine";

    private bool _isLoaded = false;

    [SerializeField] private GameObject garageLoadingScreen;
	[SerializeField] private GameObject raceLoadingScreen;
    [SerializeField] private TournamentLoadingScreen tournamentScreen;
	[SerializeField] private Text gameModeField;
	[SerializeField] private Text gameModeDescField;
	[SerializeField] private Text trackName;
	[SerializeField] private Text trackDir;
	[SerializeField] private Image[] dynamicBackgrounds;
	[SerializeField] private Sprite[] loadingScreens;
	[SerializeField] private Sprite multiplayerLoadingScreen;
	/// <summary>
	/// Static, so it persists across Loading scenes and moves forward by one per visit. It starts
	/// at 0 and is increased before use, so the first visit shows index 1, wrapping to 0 when there
	/// is only one sprite.
	/// </summary>
	private static int currentBackgroundIndex;

    private static Dictionary<string, int> bao;

    private void Awake()
	{
        Instance = this;
        
		if (SceneManager.GetActiveScene().name == LOADING_SCENE && loadingScreens != null)
		{
			// Bet time and bet drift modes put the multiplayer image on every background. Other
			// modes cycle through loadingScreens.
			if (Regulation.Instance.GetTypeGame() == TypeGame.BET_TIME || Regulation.Instance.GetTypeGame() == TypeGame.BET_DRIFT) {
				foreach(Image img in dynamicBackgrounds) {
					img.sprite = multiplayerLoadingScreen;
				}
			} else {
				currentBackgroundIndex += 1;
				if(currentBackgroundIndex >= loadingScreens.Length) {
					currentBackgroundIndex = 0;
				}
				foreach(Image img in dynamicBackgrounds) {
					img.sprite = loadingScreens[currentBackgroundIndex];
					Debug.Log(img.sprite.name);
					// Only the sprite with this name is mirrored horizontally. Every other sprite
					// gets its scale set back to 1.
					if(img.sprite.name == "Mustang_2") {
						img.transform.localScale = new Vector3(-1f, 1f, 1f);
					} else {
						img.transform.localScale = new Vector3(1f, 1f, 1f);
					}
				}
			}
		}
	}

    private void Start()
    {
        // Unused assets are freed and a collection is forced before any new scene is loaded.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        if (SceneManager.GetActiveScene().name == LOADING_SCENE)
        {
            // The quest brief panel is hidden while the loading screen is up during the tutorial.
            if (GameManager.Instance.IsActiveTutorial)
            {
                QuestManager.Instance.QuestBriefPanel.Panel.SetActive(false);
            }

            StartCoroutine(AsyncLoad());
        }

        // In the first track the dialogue starts only for a trace tutorial; in the garage it
        // always starts.
        if (GameManager.Instance.IsActiveTutorial)
        {
            switch (SceneManager.GetActiveScene().name)
            {
                case TRACK1_SCENE:
                    if (QuestManager.Instance.IsTraceTutorial)
                    {
                        StartCoroutine(StartDialogue());
                    }
                    break;
                case GARAGE_SCENE:
                    StartCoroutine(StartDialogue());
                    break;
            }
        }
    }

    /// <summary>
    /// The tutorial flag is checked again after the one-second wait, because it may have changed in
    /// the meantime.
    /// </summary>
    private IEnumerator StartDialogue()
    {
        yield return new WaitForSeconds(1f);

        if (GameManager.Instance.IsActiveTutorial)
        {
            QuestManager.Instance.ActivateDialogue();
        }
    }

    /// <summary>
    /// Loads the garage straight from the current scene, without going through the Loading scene.
    /// The tutorial redirect in AsyncLoad can still send the player to the first track instead.
    /// </summary>
    public void AsyncLoadFirstGameScene()
    {
        GameManager.Instance.CurrentSceneName = GARAGE_SCENE;
        StartCoroutine(AsyncLoad());
    }

    private IEnumerator AsyncLoad()
    {
        Debug.Log(GameManager.Instance.CurrentSceneName);

        switch (GameManager.Instance.CurrentSceneName)
        {
			case TRACK1_SCENE:
			case TRACK2_SCENE:
			case TRACK3_SCENE:
			case TRACK4_SCENE:
			case TRACK5_SCENE:
			case TRACK6_SCENE:
				garageLoadingScreen.SetActive(false);
				raceLoadingScreen.SetActive(true);
				// LEAGUE shows the tournament screen at zero progress and leaves the game mode
				// texts unchanged.
				switch (Regulation.Instance.GetTypeGame())
			    {
                    case TypeGame.DRIFT:
                    case TypeGame.TRAINING_DRIFT:
					    gameModeField.text = Localizator.Get("gamemode_drift");
					    gameModeDescField.text = Localizator.Get("gamemode_drift_desc");
					    break;
                    case TypeGame.BET_DRIFT:
                    case TypeGame.BET_DRIFT_GOLD:
					    gameModeField.text = Localizator.Get("gamemode_bet_drift");
					    gameModeDescField.text = Localizator.Get("gamemode_bet_drift_desc");
					    break;
                    case TypeGame.BET_TIME:
                    case TypeGame.BET_TIME_GOLD:
					    gameModeField.text = Localizator.Get("gamemode_bet_time");
					    gameModeDescField.text = Localizator.Get("gamemode_bet_time_desc");
					    break;
                    case TypeGame.TIME:
                    case TypeGame.TRAINING_TIME:
					    gameModeField.text = Localizator.Get("gamemode_time");
					    gameModeDescField.text = Localizator.Get("gamemode_time_desc");
					    break;
                    case TypeGame.LEAGUE:
                        tournamentScreen.setLoadingProgress(0.0f);
                        tournamentScreen.show();
                        break;
                    default:
					    gameModeField.text = Localizator.Get("gamemode_bet");
					    gameModeDescField.text = Localizator.Get("gamemode_bet_desc");
					    break;
			    }
				// LoadingRaceName is a translation key. LoadingRaceDir is already translated by
				// LoadGameScene.
				trackName.text = Localizator.Get(GameManager.Instance.LoadingRaceName);
				trackDir.text = GameManager.Instance.LoadingRaceDir;
				break;
			case GARAGE_SCENE:
            default:
				// The garage and any unlisted scene land here. When QuestManager reports a trace
				// tutorial and tutorial quests exist, the target is switched to the first track,
				// with the first tutorial quest's car, trace id 1 and game type 0.
				if (garageLoadingScreen != null)
					garageLoadingScreen.SetActive(true);
				if (raceLoadingScreen != null)
					raceLoadingScreen.SetActive(false);

                //Квест
                if (GameData.Instance.GameDataBase.TutorialQuests != null && QuestManager.Instance != null && QuestManager.Instance.IsTraceTutorial)
                {
                    Debug.Log("GameManager.Instance.IsActiveTutorial" + GameManager.Instance.IsActiveTutorial);

                    GameManager.Instance.CurrentSceneName = TRACK1_SCENE;
                    GameManager.Instance.SetInitCar(GameData.Instance.GameDataBase.TutorialQuests[0].CarId);
                    GameManager.Instance.CurrentTraceId = 1;
                    SetType(0);
                }
				break;
        }

        // The loading screen chosen above stays up for a quarter second before the load starts.
        yield return new WaitForSeconds(0.25f);

        var scene = SceneManager.LoadSceneAsync(GameManager.Instance.CurrentSceneName);
        // Activation is held back. Unity stops reporting progress at 0.9 until activation is
        // allowed, which is why the loop below waits for 0.9 rather than 1.
        scene.allowSceneActivation = false;

        while (scene.progress < 0.9f)
        {
            if (tournamentScreen != null)
                tournamentScreen.setLoadingProgress(scene.progress);
            yield return null;
        }

        // The bar is shown full and held for one second before the new scene replaces this one.
        if (tournamentScreen != null)
            tournamentScreen.setLoadingProgress(1.0f);

        yield return new WaitForSeconds(1f);

        scene.allowSceneActivation = true;
    }

    /// <summary>
    /// Stops this Loader's coroutines, such as a pending dialogue or load, then hands the target
    /// over through GameManager to the Loading scene's Loader.
    /// </summary>
    public void LoadScene(string sceneName)
    {
        StopAllCoroutines();

        GameManager.Instance.CurrentSceneName = sceneName;

        SceneManager.LoadScene(LOADING_SCENE);
    }

    /// <summary>
    /// Reads the trace for CurrentTraceId, so that id must already be set; startLoading sets it
    /// first.
    /// </summary>
    public void LoadGameScene(string traceSceneName)
    {
        Debug.Log(traceSceneName);

        StopAllCoroutines();

        GameManager.Instance.CurrentSceneName = traceSceneName;

        var trace = GameData.Instance.GameDataBase.GetTraceById(GameManager.Instance.CurrentTraceId);

        GameManager.Instance.LoadingRaceName = trace.Name;
        // The inner Get returns the translated text. The outer Get returns that text unchanged
        // unless it happens to match a translation field name.
        GameManager.Instance.LoadingRaceDir = Localizator.Get((trace.IsReversed) ? Localizator.Get("loading_reverse") : Localizator.Get("loading_standart"));

        SceneManager.LoadScene(LOADING_SCENE);
    }

    /// <summary>
    /// The start state is stored statically for UIPanelController to read in the garage, and the
    /// play type goes back to MENU.
    /// </summary>
    public void LoadGarage(GarageStartState startState)
    {
        UIPanelController.StartState = startState;
        GameManager.Instance.SetTypePlay(TypePlay.MENU);
        LoadScene(GARAGE_SCENE);
    }

    public void LoadGarage()
    {
        LoadGarage(GarageStartState.Main);
    }

    /// <summary>
    /// Reloads the current scene through the Loading scene.
    /// </summary>
    public void RestartScene()
    {
        LoadScene(GameManager.Instance.CurrentSceneName);
    }

    /// <summary>
    /// Drift types map to FREE_DRIFT and time types to TIME_DRIFT; both pass the raw int to
    /// Regulation. Any other value only sets MENU and leaves Regulation's game type as it was.
    /// </summary>
    public void SetType(int type)
    {
        switch ((TypeGame)type)
        {
            case TypeGame.DRIFT:
            case TypeGame.BET_DRIFT:
            case TypeGame.BET_DRIFT_GOLD:
            case TypeGame.TRAINING_DRIFT:
                GameManager.Instance.SetTypePlay(TypePlay.FREE_DRIFT);
                Regulation.Instance.SetTypeGame(type);
                break;
            case TypeGame.TIME:
            case TypeGame.BET_TIME:
            case TypeGame.BET_TIME_GOLD:
            case TypeGame.TRAINING_TIME:
                GameManager.Instance.SetTypePlay(TypePlay.TIME_DRIFT);
                Regulation.Instance.SetTypeGame(type);
                break;
            default:
                GameManager.Instance.SetTypePlay(TypePlay.MENU);
                break;
        }
    }

    /// <summary>
    /// true stores trace type 1 (reverse); false stores 0.
    /// </summary>
    public void SetReverce(bool trigger)
    {
        Regulation.Instance.SetTypeTrace(trigger ? 1 : 0);
    }

    /// <summary>
    /// Ids pair up per scene. Ids 1–2 go to TRACK1 and 11–12 to TRACK6; for example, 5 goes to
    /// TRACK3_SCENE. An id outside 1–12 leaves the scene name empty.
    /// </summary>
    public void startLoading(int traceId)
    {
        var trace = GameData.Instance.GameDataBase.GetTraceById(traceId);

        GameManager.Instance.CurrentTraceId = traceId;

        string TraceSceneName = String.Empty;

        switch (traceId)
        {
            case 1:
            case 2:
                TraceSceneName = TRACK1_SCENE;
                break;
            case 3:
            case 4:
                TraceSceneName = TRACK2_SCENE;
                break;
            case 5:
            case 6:
                TraceSceneName = TRACK3_SCENE;
                break;
            case 7:
            case 8:
                TraceSceneName = TRACK4_SCENE;
                break;
            case 9:
            case 10:
                TraceSceneName = TRACK5_SCENE;
                break;
            case 11:
            case 12:
                TraceSceneName = TRACK6_SCENE;
                break;
        }

        //проверяем обратный ли трек
        if (traceId % 2 == 0)
        {
            Regulation.Instance.SetTypeTrace(1);
        }
        else
        {
            Regulation.Instance.SetTypeTrace(0);
        }


        // Even ids set reverse above, but SetReverce then overwrites it with the database's
        // IsReversed flag. SceneManager.LoadScene takes effect on the next frame, so that later
        // call still runs before the track starts.
        LoadGameScene(TraceSceneName);
        SetReverce(trace.IsReversed);
        
    }
}
