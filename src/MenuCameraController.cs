/*
 * Orbits a camera around a target from single-finger drags and zooms it with two-finger pinches.
 * Each LateUpdate reads the frame's touch delta and pinch delta and adds them to accumulators,
 * turns them into yaw, pitch and distance, and then lets the accumulators decay, so motion keeps
 * gliding after the finger lifts. Until the first touch, the camera is held at the pose captured
 * in Start. The shift readers share _lastPosition, where zero means "no previous sample", so the
 * first frame of a drag yields no movement.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuCameraController : MonoBehaviour
{
    [Header("Camera or local transform")]
    public Camera Camera;

    [Header("Look at transform")]
    public Transform Target;// обязательно задать объект на который смотрим

    public float Distance = 10.0f; // дистанция до цели
    public float XSpeed = 0.3f; // скорость вращения по X
    public float YSpeed = 2f; // скорость вращения по Y
    public float YMinLimit = 1f; // лимит вращения по Y
    public float YMaxLimit = 60f; // лимит вращения по Y
    public float DistanceMin = 5f; // минимальная дистанция до цели
    public float DistanceMax = 15f; // максимальная дистанция до цели

    public float TimeSmooth = 10;

    private float x;
    private float y;

    private Vector2 _lastPosition = Vector2.zero;

    private Vector3 LoadPosition = new Vector3(-5, 2.5f, 1.5f);
    /// <summary>
    /// Overwritten in Start with the camera's scene pose, which is restored every frame until the
    /// first touch.
    /// </summary>
    private Quaternion LoadRotation = new Quaternion();
    private Vector2 _savedInputDelta = Vector2.zero;
    private float _savedInputZoom = 0;
    private float _savedTouchDistance = 0;

    private bool _isShowOff = false;
    private bool IsFirstTouch = false;
    private float _showOffTime = 0;

    void Start()
    {
        LoadPosition = Camera.transform.position;
        LoadRotation = Camera.transform.rotation;
    }

    // из-за того, что Quaternion.Euler принимает euler angles должно быть приведение к виду 0-360
    static float ClampAngle(float angle, float min, float max)
    {
        // Wraps by only one turn before clamping, so -370 becomes -10 and is then clamped, with
        // the default limits, to 1.
        if (angle < -360)
            angle += 360;
        if (angle > 360)
            angle -= 360;
        return Mathf.Clamp(angle, min, max);
    }

    /// <summary>
    /// Mouse counterpart of GetTouchShift; it returns the pointer movement since the previous frame
    /// while the left button is held.
    /// </summary>
    Vector2 GetMouseShift() {
        Vector2 shift = Vector2.zero;

        if (!Input.GetMouseButton(0))
        {
            _lastPosition = Vector2.zero;
            return shift;
        }

        IsFirstTouch = true;

        Vector2 currentPosition = Input.mousePosition;
        // A press over UI clears the previous sample, so dragging from a UI element never rotates
        // the camera.
        if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject())
        {
            _lastPosition = Vector2.zero;
        }
        else if (_lastPosition != Vector2.zero)
        {
            shift = currentPosition - _lastPosition;
        }

        _lastPosition = currentPosition;

        return shift;
    }

    /// <summary>
    /// Returns the pixel movement of a single touch since the previous frame; with no touch or with
    /// several touches it returns zero and resets the previous sample.
    /// </summary>
    Vector2 GetTouchShift()
    {
        Vector2 shift = Vector2.zero;

        if (Input.touchCount != 1)
        {
            _lastPosition = Vector2.zero;
            return shift;
        }

        IsFirstTouch = true;
        Vector2 currentPosition = Input.GetTouch(0).position;

        if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
        {
            _lastPosition = Vector2.zero;
        }
        else if (_lastPosition != Vector2.zero)
        {
            shift = currentPosition - _lastPosition;
        }

        _lastPosition = currentPosition;

        return shift;
    }

    /// <summary>
    /// Returns the change in pinch distance times 0.001. Spreading two fingers from 200 to 250 px
    /// gives 0.05. The first two-finger frame gives zero because no distance has been saved yet.
    /// </summary>
    float GetTouchZoom()
    {
        float zoom = 0;

        if (Input.touchCount == 2)
        {
            Vector2 tZero, tFirst;
            tZero = Input.GetTouch(0).position;
            tFirst = Input.GetTouch(1).position;

            var dist = Vector2.Distance(tZero, tFirst);

            if (_savedTouchDistance != 0)
            {
                zoom = (dist - _savedTouchDistance) * 0.001f;
            }

            _savedTouchDistance = dist;
        }
        else
        {
            _savedTouchDistance = 0;
        }

        return zoom;

    }

    /// <summary>
    /// Runs after Update, so the camera follows the target's final position for the frame.
    /// </summary>
    void LateUpdate()
    {
        if (!Target)
            return;

        Vector2 newInputDelta = Vector2.zero;
        float newInputZoom = 0;

        newInputDelta = GetTouchShift();
        newInputZoom = GetTouchZoom();

        // The accumulators carry input across frames and are decayed at the end of this method,
        // which gives the rotation and zoom inertia.
        _savedInputDelta += newInputDelta;
        _savedInputZoom += newInputZoom;

        // Horizontal speed is scaled by Distance, so the camera sweeps faster when it is zoomed
        // out.
        x += _savedInputDelta.x * XSpeed * Distance * 0.02f;
        y -= _savedInputDelta.y * YSpeed * 0.02f;

        y = ClampAngle(y, YMinLimit, YMaxLimit);

        Quaternion rotation = Quaternion.Euler(y, x, 0);
        // A saved zoom of 0.05 pulls the camera 0.1 units closer each frame, bounded by
        // DistanceMin and DistanceMax.
        Distance = Mathf.Clamp(Distance - _savedInputZoom * 2, DistanceMin, DistanceMax);
        Vector3 negDistance = new Vector3(0.0f, 0.0f, -Distance);
        Vector3 position = rotation * negDistance + Target.position;

        if (Camera)
        {
            // Set by the shift readers on the first touch; from then on the computed orbit
            // replaces the loaded pose.
            if (IsFirstTouch) {
                Camera.transform.rotation = rotation;
                Camera.transform.position = position;
            }
            else
            {
                Camera.transform.rotation = LoadRotation;
                Camera.transform.position = LoadPosition;
            }
        }

        // With TimeSmooth 10 at 60 fps, the factor is about 0.17, so roughly a sixth of the
        // remaining delta is dropped each frame; zoom decays at half that rate.
        _savedInputDelta = Vector2.Lerp(_savedInputDelta, Vector2.zero, Time.deltaTime * TimeSmooth);
        _savedInputZoom = Mathf.Lerp(_savedInputZoom, 0, Time.deltaTime * TimeSmooth / 2);
    }
}
