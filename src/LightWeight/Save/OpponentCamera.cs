using UnityEngine;

public class OpponentCamera : MonoBehaviour
{
    /// <summary>
    /// Targets are static and shared by all instances, so they may be set before the camera exists.
    /// </summary>
    private static Transform playerTarget;
    private static Transform opponentTarget;

    public Vector3 Offset = new Vector3(0f, 3f, -6f);

    public static void InstantiateCamera()
    {
        var go = new GameObject("OpponentCamera");
        go.AddComponent<Camera>();
        go.AddComponent<OpponentCamera>();
    }

    public static void SetPlayerTarget(Transform target)
    {
        playerTarget = target;
    }

    public static void SetOpponentTarget(Transform target)
    {
        opponentTarget = target;
    }

    private void LateUpdate()
    {
        // The opponent takes priority over the player. The offset turns with the target, placing
        // the camera 3 above and 6 behind.
        Transform target = opponentTarget != null ? opponentTarget : playerTarget;
        if (target == null)
            return;
        transform.position = target.position + target.rotation * Offset;
        transform.rotation = target.rotation;
    }
}
