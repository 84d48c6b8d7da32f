/*
 * Counts Update calls and, once at least a second has passed, publishes that count as the frame
 * rate, which OnGUI draws in the top-left corner.
 */
using UnityEngine;

public class GUIFpsCounter : MonoBehaviour
{
    int fps;
    int fpsTotal;

    float timeFromLastMetric;
	
    [SerializeField] GUIStyle style;
	
    void Update()
    {
        timeFromLastMetric += Time.deltaTime;
        ++fps;
        if (timeFromLastMetric >= 1f)
        {
            timeFromLastMetric = 0;
            fpsTotal = fps;
            fps = 0;
        }
    }

    void OnGUI()
    {
        GUI.Label(new Rect(0f, 0f, 200, 50), fpsTotal.ToString(), style);
    }
}
