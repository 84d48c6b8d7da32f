// Stand-in for Realistic Car Controller (BoneCracker Games, RCC_*): car physics is not rebuilt; plain components holding the values the game reads and writes.
using System.Collections.Generic;
using UnityEngine;

public class RCC_Settings
{
    public enum ControllerType
    {
        Keyboard,
        Mobile
    }

    /// <summary>
    /// Settings start as a fresh default object; Realistic Car Controller loads them from a
    /// ScriptableObject asset in Resources.
    /// </summary>
    public static RCC_Settings instance = new RCC_Settings();

    public static RCC_Settings Instance
    {
        get { return instance; }
    }

    public ControllerType controllerType;
    public bool useAccelerometerForSteering;
    public bool dontUseAnyParticleEffects;
}

public class RCC_CarControllerV3 : MonoBehaviour
{
    public bool AIController;
    public float maxspeed;
    public float Mass;
    public float speed;
    public int direction = 1;
    public bool driftingNow;
    public bool lowBeamHeadLightsOn;
    public float gasInput;
    public float brakeInput;
    public float steerInput;
    public float handbrakeInput;

    public float _brakeInput
    {
        get { return brakeInput; }
    }

    public float _steerInput
    {
        get { return steerInput; }
    }
}

public class RCC_Camera : MonoBehaviour
{
    public GameObject playerCar;
    public int cameraMode;

    public void SetPlayerCar(GameObject car)
    {
        playerCar = car;
    }

    public void ChangeCamera()
    {
        // Only two camera modes alternate here; the package's camera cycles through more.
        cameraMode = (cameraMode + 1) % 2;
    }
}

public class RCC_AIWaypointsContainer : MonoBehaviour
{
    public static RCC_AIWaypointsContainer Instance;

    public List<Transform> waypoints = new List<Transform>();
    public Transform spawn;
    public bool[] TriggersRace;
    public float angle;
    public int min;
    public int max;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        TargetScans();
    }

    public void TargetScans()
    {
        TriggersRace = new bool[waypoints.Count];
    }
}

public class RCC_MobileButtons : MonoBehaviour
{
    public static RCC_MobileButtons Instance;

    public GameObject GasDummy;
    public bool IsAgitate;

    void Awake()
    {
        Instance = this;
    }
}
