/*
 * Plays the click sound on clicks of a Button on this object, hooked at Start and unhooked on
 * destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class Sound_Button : MonoBehaviour
{
	private void Start()
	{
		var btn = GetComponent<Button>();

		if(btn != null){
			btn.onClick.AddListener(onClick);
		}
	}

	private void OnDestroy()
	{
		var btn = GetComponent<Button>();

		if(btn != null){
			btn.onClick.RemoveListener(onClick);
		}
	}

	private void onClick(){
		AudioController.ClickSound();
	}
}
