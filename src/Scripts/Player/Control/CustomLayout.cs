/*
 * Stacks the active children as 35-unit rows with 2-unit gaps, top to bottom, and resizes this
 * RectTransform to fit them.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomLayout : MonoBehaviour
{
    private RectTransform me;
    private void Awake()
    {
        me = transform as RectTransform;
    }
    public void Recalculate()
    {
        int i = 0;
        foreach (RectTransform element in transform)
        {
            if (element.gameObject.activeInHierarchy)
            {
                Vector2 size = element.sizeDelta;
                size.y = 35;
                element.sizeDelta = size;

                Vector2 sizeMe = me.sizeDelta;
                // This is rewritten for each active child, so the last one decides it. With three
                // active rows, i ends at 2, giving 4*35 + 2*2 = 144.
                sizeMe.y = (i + 2) * 35 + i * 2;
                me.sizeDelta = sizeMe;

                element.anchoredPosition = new Vector2(0, -(35 * i + (i * 2)));
                i++;
            }
        }
    }
}
