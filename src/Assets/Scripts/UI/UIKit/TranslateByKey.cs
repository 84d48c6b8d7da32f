/*
 * Sets this object's Text to Localizator's string for key at Start and whenever the language
 * changes; an object without a Text is left alone.
 */
using UnityEngine;
using UnityEngine.UI;

public class TranslateByKey : MonoBehaviour
{
    [SerializeField]
    private string key;

    private void Start()
    {
        updateTranslation();

        // Subscribe to updates
        Localizator.onLanguageUpdated += updateTranslation;
    }

    private void OnDestroy()
    {
        Localizator.onLanguageUpdated -= updateTranslation;
    }

    private void updateTranslation()
    {
        Text text = GetComponent<Text>();
        if (text != null)
        {
            text.text = Localizator.Get(key);
        }
    }
}
