using UnityEngine;
using UnityEngine.UI;

public class ColorParthnershipFade : MonoBehaviour {

    public GameObject[] ObjectsFade;
	
    public void Fade()
    {
        foreach (var go in ObjectsFade)
        {
            if (go.GetComponent<Image>())
            {
                Color _date = go.GetComponent<Image>().color;
                _date.a = 0.3f;
                
                go.GetComponent<Image>().color = _date;
            }
            else if (go.GetComponent<Text>())
            {
                Color _date = go.GetComponent<Text>().color;
                _date.a = 0.3f;

                go.GetComponent<Text>().color = _date;
            }
        }
    }

    public void White()
    {
        foreach (var go in ObjectsFade)
        {
            if (go.GetComponent<Image>())
            {
                Color _date = go.GetComponent<Image>().color;
                _date.a = 1f;

                go.GetComponent<Image>().color = _date;
            }
            else if (go.GetComponent<Text>())
            {
                Color _date = go.GetComponent<Text>().color;
                _date.a = 1f;

                go.GetComponent<Text>().color = _date;
            }
        }
    }


}
