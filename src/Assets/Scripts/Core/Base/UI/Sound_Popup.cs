/*
 * Plays popup show and hide sounds whenever this object is enabled or disabled.
 */
using UnityEngine;

public class Sound_Popup : MonoBehaviour {
	void OnEnable(){
		AudioController.PopupShowSound();
	}

	void OnDisable(){
		AudioController.PopupHideSound();
	}
}
