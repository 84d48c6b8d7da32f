/*
 * Stacks active children top-down by their heights, sets this rect's height to the sum, then
 * re-runs the nearest ancestor layout.
 */
using UnityEngine;

public class CustomLayoutImproved : MonoBehaviour {
	private RectTransform me;

	void Awake(){
		me = transform as RectTransform;
	}

	void Start(){
		Recalculate();
	}

	public void Recalculate(){
		int amount = 0;
		float py = 0;

		foreach(RectTransform child in transform){
			if(child.gameObject.activeInHierarchy){
				child.anchoredPosition = new Vector2(0, -py);
				py += child.sizeDelta.y;
				amount ++;
			}
			Vector2 s = me.sizeDelta;
			s.y = py;
			me.sizeDelta = s;
		}

		// Searching from the parent skips this component itself.
		var parentLayout = transform.parent.GetComponentInParent<CustomLayoutImproved>();
		if(parentLayout != null){
			parentLayout.Recalculate();
		}
	}
}
