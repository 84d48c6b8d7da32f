/*
 * A MonoBehaviour whose Start and Update methods have empty bodies.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;

public class TestSaveLoad : MonoBehaviour
{

	void Start ()
	{
		
	}
	
	void Update () {
		
	}
}
