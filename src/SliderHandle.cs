/*
 * A Slider whose Value setter also hides the handle while the value sits at minValue.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderHandle : Slider
{
    public float Value {
        get {
            return value;
        }
        set {
            this.value = value;
            handleRect.gameObject.SetActive(value > minValue);
        }
    }
}
