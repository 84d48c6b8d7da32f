/*
 * Makes clicks pass through pixels whose alpha is below AlphaThreshold, applied to the Button's
 * target Image or else to this object's own Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlphaButton : MonoBehaviour
{
    [SerializeField]
    private float AlphaThreshold = 0.1f;

    private void Start()
    {
        var btn = GetComponent<Button>();

        if (btn != null)
        {
            (btn.targetGraphic as Image).alphaHitTestMinimumThreshold = AlphaThreshold;
        }
        else
        {
            var img = GetComponent<Image>();
            if (img != null)
            {
                img.alphaHitTestMinimumThreshold = AlphaThreshold;
            }
        }
    }
}
