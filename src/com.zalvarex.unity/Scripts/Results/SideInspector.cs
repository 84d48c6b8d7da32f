/*
 * Tracks checkpoint triggers for a car. In Player mode, each checkpoint entered is compared in
 * rotation with the car to show or hide a wrong-direction dialog. It also advances laps and ends
 * the race once the container flags the last trigger. Opponent mode only stores the opponent's
 * latest checkpoint. The static Instance set in Awake is what the static Finish uses.
 */
using UnityEngine;

public class SideInspector : MonoBehaviour {
    private static SideInspector Instance;
    public enum Mode
    {
        Player, Opponent
    }

    public Mode mode { get; set; }

    RCC_AIWaypointsContainer WaypointsContainer;
    ScoreCounter managerUI;

    /// <summary>
    /// Reads and writes the threshold on the waypoint container itself, so other users of the
    /// container see the changes.
    /// </summary>
    float _angle
    {
        get
        {
            return WaypointsContainer.angle;
        }
        set
        {
            WaypointsContainer.angle = value;
        }
    }

    public static CarSideDetection currentCheckPoint;
    public static CarSideDetection opponentCheckPoint;
    public int allTrigger;
    
    private bool finish = false;

    private void Awake() {
        Instance = this;
    }

    void OnEnable()
    {
        if (Singleton<GameManager>.Instance.GetTypePlay() != TypePlay.MENU)
        {
            WaypointsContainer = (RCC_AIWaypointsContainer)FindObjectOfType(typeof(RCC_AIWaypointsContainer));
            managerUI = (ScoreCounter)FindObjectOfType(typeof(ScoreCounter));
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "showroom_test")
            { 
            // In the showroom_test scene allTrigger keeps its old value; UpdateAllTrigger can
            // refresh it from the container.
            allTrigger = WaypointsContainer.waypoints.Count;
            }
        }
        
    }

    public void UpdateAllTrigger()
    {
        allTrigger = WaypointsContainer.waypoints.Count;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "checkPoint")
        { 
            switch (mode)
            {
                case Mode.Player:
                    currentCheckPoint = other.GetComponent<CarSideDetection>();
                    OpenRotateDetector(currentCheckPoint.gameObject);
                    UpdateRace();
                    currentCheckPoint.IsAction = true;
                    break;
                case Mode.Opponent:
                    opponentCheckPoint = other.GetComponent<CarSideDetection>();
                    break;
            }
        }
    }

    /// <summary>
    /// True when the rotations differ by more than the current threshold and the controller's speed
    /// is above 10.
    /// </summary>
    bool Detection(Transform car)
    {
        return Quaternion.Angle(transform.rotation, car.rotation) > _angle && managerUI._controller.speed > 10;
    }

    /// <summary>
    /// The argument is the checkpoint object, so the check compares this object's rotation with the
    /// checkpoint's. The thresholds give hysteresis: once the dialog shows, the limit drops to 90°,
    /// otherwise it is 160°. Example: a 120° difference stays hidden after a 160° pass but stays
    /// flagged after a 90° pass.
    /// </summary>
    void OpenRotateDetector(GameObject Car)
    {
        var _car = Car.transform;
        // Read before OnTriggerEnter sets IsAction, so NewWay is true only when a checkpoint is
        // entered again.
        managerUI.NewWay = currentCheckPoint.IsAction;
        managerUI.NoGoodSideDialog.SetActive(Detection(_car));
        bool same = managerUI.NoGoodSideDialog.activeSelf;
        if (!same)
        {
            _angle = 160; return;
        }
        else if (same)
        {
            _angle = 90; managerUI._controller.driftingNow = false; return;
        }
    }

    void UpdateRace()
    {

        // When the last trigger is flagged, the race either starts the next lap and clears every
        // flag, or on the final lap calls Finish once, guarded by finish.
        if (WaypointsContainer.TriggersRace[allTrigger - 1])
        {
            Regulation reg = Regulation.Instance;
            if (reg.LapSystem.СurrentLap < reg.LapSystem.MaxLap)
            {
                reg.LapSystem.СurrentLap++;
                Regulation.Instance.UpdateLaps();
                for (int i = 0; i < allTrigger; i++)
                {
                    WaypointsContainer.TriggersRace[i] = false;
                }
                return;
            }
            else
            {
                if (!finish)
                {
                    finish = true;
                    Finish();
                }
                return;
            }
        }        
    }

    public static void Finish()
    {
        if (Instance != null)
        {
            Instance.StartCoroutine(RaceCanvasManager.FinishShow());
            ScoreCounter.Finish();
        }

    }
}
