/*
 * While active, each physics step measures the car's distance from this point and from this point
 * to NextRadar. If the car came closer than on the previous step, drifting is switched off on the
 * current car. The inspector deactivates once the car's distance reaches the NextRadar distance
 * minus 1.
 */
using UnityEngine;

public class RadarInspector : MonoBehaviour
{
    public bool IsActive;

    public float MinDist;
    public float CurDist;
    public float MaxDist;
    private float OldDist;

    public Transform NextRadar;
    public Transform Car;

    private void FixedUpdate()
    {
        if(IsActive)
        {
            CurDist = Vector3.Distance(Car.position, transform.position);
            MaxDist = Vector3.Distance(NextRadar.position, transform.position);

            if (CurDist < OldDist)
            {
                Singleton<GameManager>.Instance.CurrentCar.GetComponent<RCC_CarControllerV3>().driftingNow = false;
            }

            IsActive = CurDist >= MaxDist - 1f ? false : true;

            OldDist = CurDist;
        }
    }
    
}
