/*
 * A MonoBehaviour whose Start and Update methods are both empty.
 */
using Firebase.Database;
using UnityEngine;
using UnityEngine.UI;

public class DailyManager : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
