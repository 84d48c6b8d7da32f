using UnityEngine;

public class PauseM : MonoBehaviour
{
    /// <summary>
    /// Time stays frozen while the pause menu exists. Destroying the menu runs OnDisable, which
    /// restores timeScale 1.
    /// </summary>
    private void OnEnable()
    {
        TraceManager.Instance.InTraceMode = InTraceMode.PAUSE;
        Time.timeScale = 0f;
    }

    private void OnDisable()
    {
        TraceManager.Instance.InTraceMode = InTraceMode.DONT_PAUSE;
        Time.timeScale = 1f;
    }
}
