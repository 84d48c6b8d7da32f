/*
 * Scales a RawImage's height once at Start so that its texture keeps its aspect ratio within the
 * rect's width.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetRawImageSize : MonoBehaviour
{
    public SetRawImageSize()
    {

    }
    void Start()
    {
        RawImage img = GetComponent<RawImage>();
        if (img != null && img.texture != null)
        {
            RectTransform rect = (RectTransform)img.transform;
            float imgRatio = (float)img.texture.width / (float)img.texture.height;
            float rectRatio = (rect.sizeDelta.x / rect.sizeDelta.y);
            // For example, a 200x100 texture (ratio 2) in a 100x100 rect (ratio 1) gets a y scale
            // of 0.5 and is displayed 100x50.
            img.transform.localScale = new Vector3(1, rectRatio / imgRatio, 1);
        }
    }
}
