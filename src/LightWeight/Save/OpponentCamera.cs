using UnityEngine;

public class OpponentCamera : MonoBehaviour
{
    private static Transform target1;
    private static Transform target2;

    public Vector3 Offset = new Vector3(0f, 3f, -6f);

    public static void InstantiateCamera()
    {
        var go = new GameObject("OpponentCamera");
        go.AddComponent<Camera>();
        go.AddComponent<OpponentCamera>();
    }

    public static void SetTraget1(Transform target)
    {
        target1 = target;
    }

    public static void SetTraget2(Transform target)
    {
        target2 = target;
    }

    private void LateUpdate()
    {
        Transform target = target2 != null ? target2 : target1;
        if (target == null)
            return;
        transform.position = target.position + target.rotation * Offset;
        transform.rotation = target.rotation;
    }
}
