using UnityEngine;

public class TriggerCollider : MonoBehaviour
{
    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            InputScaner.Instance.EventWrite();
        }
    }
}
