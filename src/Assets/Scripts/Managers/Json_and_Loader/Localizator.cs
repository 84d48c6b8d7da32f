/*
 * Holds the active Translations object, loaded from the text asset "DB/Translations/<language>"
 * under Resources, and looks up strings by field name through reflection. The language is stored
 * as an int in PlayerPrefs. SetLanguage reloads the translations and raises onLanguageUpdated;
 * Awake calls it with the stored language, so Get returns translations once a Localizator has
 * awakened.
 */
using System;
using System.Reflection;
using UnityEngine;

public class Localizator : MonoBehaviour
{
    public static event Action onLanguageUpdated;
	public static Translations translations { get; private set; }
	/// <summary>
	/// On the first read the system language is mapped and stored, with English for any unlisted
	/// language. Later reads use the stored value and ignore system language changes.
	/// </summary>
	public static Language language
    {
        get
        {
            if(!PlayerPrefs.HasKey("Language")) {
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.Russian:
                        language = Language.ru;
                        break;
                    case SystemLanguage.ChineseSimplified:
                        language = Language.zhS;
                        break;
                    case SystemLanguage.ChineseTraditional:
                    case SystemLanguage.Chinese:
                        language = Language.zhT;
                        break;
                    case SystemLanguage.German:
                        language = Language.de;
                        break;
                    case SystemLanguage.French:
                        language = Language.fr;
                        break;
                    case SystemLanguage.Spanish:
                        language = Language.esEU;
                        break;
                    case SystemLanguage.Portuguese:
                        language = Language.ptEU;
                        break;
					case SystemLanguage.Japanese:
						language = Language.ja;
						break;
					case SystemLanguage.Korean:
						language = Language.ko;
						break;
					case SystemLanguage.Turkish:
						language = Language.tr;
						break;
					case SystemLanguage.Thai:
						language = Language.th;
						break;
                    default:
                        language = Language.en;
                        break;
                }
            }
            return (Language)(PlayerPrefs.GetInt("Language"));
        }
        private set
        {
            PlayerPrefs.SetInt("Language", (int)value);
        }
    }
	
	void Awake()
	{
		initialize();
	}
	
	private void initialize()
	{
		SetLanguage(language);
	}

	/// <summary>
	/// Returns the key itself when Translations has no public field of that name. If translations
	/// has not been loaded yet, the exception is caught and logged, and the key is returned. A
	/// field that is not a string gives null.
	/// </summary>
	public static string Get(string key)
	{
		string translation = key;
		try
		{
			if (translations.GetType().GetField(key) != null)
			{
				FieldInfo valueInfo = translations.GetType().GetField(key);
				translation = valueInfo.GetValue(translations) as string;
			}
        } 	catch (Exception)
		{
            Debug.LogError("Cannot get translation by key: " + key);
		}
        return translation;
	}

    /// <summary>
    /// language is written before the path is built, so the stored choice and the loaded file
    /// always match.
    /// </summary>
    public static void SetLanguage(Language newLanguage) {
        language = newLanguage;
        var path = "DB/Translations/" + language.ToString();
        Debug.Log("Set language: " + path);
        string json = (Resources.Load(path) as TextAsset).text;
		// JsonUtility fills only the fields whose names appear in the JSON.
		translations = JsonUtility.FromJson<Translations>(json);
        // Subscribers are notified only after the new translations have replaced the old ones.
        if(onLanguageUpdated != null) {
            onLanguageUpdated();
        }
    }
}
