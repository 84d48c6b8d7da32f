/*
 * Plays a clip chosen by index from Clips; the last instance to wake is the global one.
 */
using UnityEngine;

public class SoundSystem : MonoBehaviour {
	public static SoundSystem Instance;
	public AudioSource Source;
	public AudioClip[] Clips;

	void Awake(){
		Instance = this;
	}

	public void AddClipAndPlay(int clipIndex){
		Source.clip = Clips[clipIndex];
		Source.Play();
	}
}
