/*
 * Each frame, also in the editor, copies the target's local position and its size scaled per axis
 * by scale.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class TextLight : MonoBehaviour {
	[SerializeField] private RectTransform target;
	private RectTransform me;
	[SerializeField] private Vector2 scale = Vector2.one;

	void Update(){
		if(target == null){
			return;
		}

		if(me == null){
			me = transform as RectTransform;
		}

		me.localPosition = target.localPosition;

		Vector2 s = target.sizeDelta;
		s.Scale(scale);
		me.sizeDelta = s;
	}
}
