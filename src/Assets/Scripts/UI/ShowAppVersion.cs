/*
 * Writes the application version, prefixed with "v ", into a Text on the same object if one
 * exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowAppVersion : MonoBehaviour
{
	public ShowAppVersion()
	{

	}
	// Use this for initialization
	void Awake()
	{
        Text text = GetComponent<Text>();
        if(text != null)
        {
            text.text = string.Format("v {0}", Application.version);
        }
	}
}
