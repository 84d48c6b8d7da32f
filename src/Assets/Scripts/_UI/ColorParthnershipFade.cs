/*
 * Switches a set of UI objects between faded and fully opaque. Fade sets each listed object's
 * alpha to 0.3 and White sets it back to 1, leaving RGB untouched. For each object, an Image takes
 * priority, a Text is changed only when no Image is present, and objects with neither are skipped.
 */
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
                // Color is a struct, so it is copied, edited and then assigned back to take
                // effect.
                Color color = go.GetComponent<Image>().color;
                color.a = 0.3f;
                
                go.GetComponent<Image>().color = color;
            }
            else if (go.GetComponent<Text>())
            {
                Color color = go.GetComponent<Text>().color;
                color.a = 0.3f;

                go.GetComponent<Text>().color = color;
            }
        }
    }

    public void White()
    {
        foreach (var go in ObjectsFade)
        {
            if (go.GetComponent<Image>())
            {
                Color color = go.GetComponent<Image>().color;
                color.a = 1f;

                go.GetComponent<Image>().color = color;
            }
            else if (go.GetComponent<Text>())
            {
                Color color = go.GetComponent<Text>().color;
                color.a = 1f;

                go.GetComponent<Text>().color = color;
            }
        }
    }


}
