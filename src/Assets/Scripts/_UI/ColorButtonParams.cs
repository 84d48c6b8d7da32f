/*
 * Holds Inspector references to a label image, a colour image and a PurchaseButton.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorButtonParams : MonoBehaviour
{
    public Image Label;
    public Image ImageColor;
    public PurchaseButton Button;
}
