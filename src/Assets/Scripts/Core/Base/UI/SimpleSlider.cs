/*
 * Sizes a bar to a fraction of its parent's width; setValue caps at maxValue, so 5 of 10 fills
 * half.
 */
using UnityEngine;

public class SimpleSlider : MonoBehaviour {
	[SerializeField] private RectTransform rt;
	[SerializeField] private RectTransform parentRt;

	public float value { get; set; }
	public float maxValue { get; set; }

	public void setNormalizedValue(float normalizedValue){
		Vector2 s = rt.sizeDelta;
		s.x = parentRt.rect.width * normalizedValue;
		rt.sizeDelta = s;
	}

	public void setValue(float value){
		value = Mathf.Min(value, maxValue);
		this.value = value;
		setNormalizedValue(value / maxValue);
	}
}
