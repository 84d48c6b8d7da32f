/*
 * Toggles the input recorder's writing whenever the player exits this trigger.
 */
using UnityEngine;

public class Trigger_script : MonoBehaviour
{
    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            InputScaner.Instance.EventWrite();
        }
    }
}
