/*
 * Manages the race scene's HUD and finish sequence through a static instance. Awake picks the
 * score or timer UI for the current game type, and Start fades the finish background from opaque
 * to clear. The static FinishShow coroutine spawns the in-game bank and fades the background back
 * in. It then instantiates a campaign or mode-specific finish prefab under the background, hides
 * the player's car and switches TraceManager to the finish animation. CheckLevelReward adds the
 * level-reward popup on the same background.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using App.Messages;
using DataBase;

using Text = UnityEngine.UI.Text;

public class RaceCanvasManager : MonoBehaviour
{
    static RaceCanvasManager Instance;

    [Header("Score containers")]
    [SerializeField] GameObject scoreContainerSingleMode;
    [SerializeField] GameObject scoreContainerDoubleMode;
    [SerializeField] GameObject timeCounterUI;

    [Header("Finish ui")]
    [SerializeField] GameObject finishPrefabSingleMode;
    [SerializeField] GameObject finishPrefabBetMode;
    [SerializeField] GameObject finishPrefabTournamentMode;

    [SerializeField] GameObject CampainFinishPrefab;

    [SerializeField] LevelRewardsChecker levelRewardPrefab;

    [SerializeField] Image finishBackground;

    [SerializeField] InGameBank inGameBankPrefab;

    /// <summary>
    /// Found in Start, and onClick_ChangeCamera calls into it.
    /// </summary>
    RCC_Camera RCC_Camera;

    void Awake()
    {
        Instance = this;
        initializeScoreUI();
    }

    void Start()
    {
        RCC_Camera = FindObjectOfType<RCC_Camera>();
        StartCoroutine(StartBackGroundHide());
    }

    public void onClick_ChangeCamera()
    {
        RCC_Camera.ChangeCamera();
    }

    void initializeScoreUI()
    {
        Debug.Log(Regulation.Instance.GetTypeGame());

        // Drift and training-drift modes show one score, bet-drift and league modes show two, and
        // time modes show only the timer. Any other type leaves all three as they are in the
        // scene.
        switch (Regulation.Instance.GetTypeGame())
        {
            case TypeGame.DRIFT:
            case TypeGame.TRAINING_DRIFT:
                scoreContainerDoubleMode.SetActive(false);
                scoreContainerSingleMode.SetActive(true);
                timeCounterUI.SetActive(false);
                break;
            case TypeGame.BET_DRIFT:
            case TypeGame.BET_DRIFT_GOLD:
            case TypeGame.LEAGUE:
                scoreContainerDoubleMode.SetActive(true);
                scoreContainerSingleMode.SetActive(false);
                timeCounterUI.SetActive(false);
                break;
            case TypeGame.TIME:
            case TypeGame.BET_TIME:
            case TypeGame.BET_TIME_GOLD:
            case TypeGame.TRAINING_TIME:
                scoreContainerDoubleMode.SetActive(false);
                scoreContainerSingleMode.SetActive(false);
                timeCounterUI.SetActive(true);
                break;
        }
    }


    public IEnumerator StartBackGroundHide()
    {
        // Color is a struct, so alpha is changed in a local copy and written back each step.
        Color alpha = finishBackground.color;

        finishBackground.gameObject.SetActive(true);
        alpha.a = 1F;

        finishBackground.color = alpha;
        yield return new WaitForSeconds(0.5F);
        // Alpha may go slightly below zero on the last frame, which ends the loop.
        while (finishBackground.color.a > 0F)
        {
            // Falling at 2 per second, the fade takes about half a second after the 0.5 s hold,
            // e.g. about 0.033 per frame at 60 fps.
            alpha.a -= Time.deltaTime * 2;

            finishBackground.color = alpha;
            yield return null;
        }
        finishBackground.gameObject.SetActive(false);
    }

    public static IEnumerator FinishShow()
    {
        // Without an instance, no UI is built, but the trace mode is still set to FINISH_ANIM
        // below.
        if (Instance != null)
        {
            // The bank is instantiated with no parent, at the scene root.
            Instantiate<InGameBank>(Instance.inGameBankPrefab, null);

            Debug.Log("FINISH");
            Instance.finishBackground.gameObject.SetActive(true);

            // The background starts fully transparent so that the fade-in begins from clear.
            Color c = Instance.finishBackground.color;
            c.a = 0F;
            Instance.finishBackground.color = c;

            Regulation.Instance.IsTimeFinish = true;
            Regulation.Instance.ShowFinishText();

            yield return new WaitForSeconds(0.5F);

            Color alpha = Instance.finishBackground.color;

            // Rising at 2 per second, the background reaches opaque in about half a second.
            while (Instance.finishBackground.color.a < 1F)
            {
                alpha.a += Time.deltaTime * 2;

                Instance.finishBackground.color = alpha;
                yield return null;
            }

            // Campaign races always use the campaign finish prefab, whatever the game type.
            if (CampainManager.Instance.IsACampain)
            {
                GameObject go = Instantiate<GameObject>(Instance.CampainFinishPrefab, Instance.finishBackground.transform);
                go.SetActive(true);
            }
            else
            {
                GameObject go;

                // Finish prefabs are parented to the background so they draw over it. Plain and
                // training modes share the single-mode prefab, and an unlisted type creates none.
                switch (Regulation.Instance.GetTypeGame())
                {
                    case TypeGame.DRIFT:
                    case TypeGame.TIME:
                    case TypeGame.TRAINING_DRIFT:
                    case TypeGame.TRAINING_TIME:
                        go = Instantiate<GameObject>(Instance.finishPrefabSingleMode, Instance.finishBackground.transform);
                        go.SetActive(true);
                        break;
                    case TypeGame.BET_TIME:
                    case TypeGame.BET_DRIFT:
                    case TypeGame.BET_TIME_GOLD:
                    case TypeGame.BET_DRIFT_GOLD:
                        go = Instantiate<GameObject>(Instance.finishPrefabBetMode, Instance.finishBackground.transform);
                        go.SetActive(true);
                        break;
                    case TypeGame.LEAGUE:
                        go = Instantiate<GameObject>(Instance.finishPrefabTournamentMode, Instance.finishBackground.transform);
                        go.SetActive(true);
                        break;
                }
            }

            // Deactivates the parent of the current car, which hides the car together with its
            // siblings.
            Singleton<GameManager>.Instance.CurrentCar.transform.parent.gameObject.SetActive(false);
        }

        TraceManager.Instance.InTraceMode = InTraceMode.FINISH_ANIM;
    }

    public static void CheckLevelReward()
    {
        if (ProfileData.Instance.PlayerData.levelRewardFlag)
        {
            // The popup is parented to the finish background and shown at once, and show clears
            // the flag itself.
            var reward = Instantiate<LevelRewardsChecker>(Instance.levelRewardPrefab, Instance.finishBackground.transform);
            reward.show();
        }
    }
}
