/*
 * Component whose Start and Update bodies are empty.
 */
using UnityEngine;

public class NavigationMenu : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
		
	}
}
