/*
 * Component whose Start and Update bodies are empty.
 */
using UnityEngine;

public class MenuTempData : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
		
	}
    
}
