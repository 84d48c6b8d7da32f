/*
 * Pins the world X Euler angle to its Awake value in every LateUpdate, so only the Y and Z
 * rotation set by other scripts remains.
 */
using UnityEngine;

public class FixDummyBreak : MonoBehaviour
{
    private float xRot;

    private void Awake()
    {
        xRot = transform.rotation.eulerAngles.x;
    }

    void LateUpdate()
    {
        var euler = transform.rotation.eulerAngles;
        euler.x = xRot;
        transform.rotation = Quaternion.Euler(euler);
    }
}
