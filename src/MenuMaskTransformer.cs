/*
 * Sweeps this RectTransform across the screen under a soft mask. Half a second after starting, it
 * enables the mask, sets its first target to alpha 0.33, and then moves right each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class MenuMaskTransformer : MonoBehaviour
{
    public SoftMaskScript MaskScript;

    private RectTransform rect;

    private float _delay = 6;

    private void Start()
    {
        rect = this.GetComponent<RectTransform>();
    }

    private void OnDisable()
    {
        MaskScript.enabled = false;
        StopCoroutine(Transformer());
    }

    public IEnumerator Transformer()
    {
        yield return new WaitForSeconds(0.5f);
        MaskScript.enabled = true;

        Color col = MaskScript.target[0].color;
        col.a = 0.33f;
        MaskScript.target[0].color = col;

        while (true)
        {
            // Moves 6 units per frame, not scaled by time. Past x 1200 it pauses three seconds and
            // jumps back to (-200, 0), so the loop repeats until stopped.
            rect.anchoredPosition += Vector2.right * _delay;

            yield return null;

            if (rect.anchoredPosition.x > 1200)
            {
                yield return new WaitForSeconds(3f);

                rect.anchoredPosition = new Vector2(-200, 0);
            }
        }
    }
}
