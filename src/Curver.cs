/*
 * Resamples a closed loop of points into a denser loop by linear interpolation: each point and the
 * segment to its successor yield smoothness evenly spaced samples, and the last point wraps back
 * to the first.
 */
using UnityEngine;

public class Curver
{
    public static Vector3[] MakeSmoothCurve(Vector3[] arrayToCurve, int smoothness)
    {
        // For a smoothness of one or less, the same array instance is returned unchanged.
        if (smoothness <= 1) {
            return arrayToCurve;
        }

        Vector3[] retVal = new Vector3[arrayToCurve.Length * smoothness];

        Debug.Log(retVal.Length + " " + arrayToCurve.Length);

        for (int hPos = 0; hPos < arrayToCurve.Length; hPos++)
        {
            var next = hPos + 1;
            if (next >= arrayToCurve.Length)
                next = 0;

            for (int l = 0; l < smoothness; l++)
            {
                Debug.Log(next + " " + l + " " + hPos);
                var startPos = arrayToCurve[hPos];
                var endPos = arrayToCurve[next];
                
                // With 3 points and smoothness 2, the result is p0, mid(p0,p1), p1, mid(p1,p2),
                // p2, mid(p2,p0).
                var value = Vector3.Lerp(startPos, endPos, (float)l / (float)smoothness);
                retVal[hPos * smoothness + l] = value;
            }
        }

        return retVal;
    }
}
