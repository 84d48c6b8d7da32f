/*
 * Every click handler writes its PlayerPrefs key, asks QualityManager or GameManager to apply it
 * and then runs updateView, which also runs on each enable and rebuilds the buttons, volume label
 * and smoke check from PlayerPrefs, AudioListener.volume and RCC_Settings.
 */
using UnityEngine;
using UnityEngine.UI;

// The settings panel (UI/Panel[Settings]): graphics quality, sound volume, steering and smoke, kept in PlayerPrefs
// under the keys that QualityManager and GameManager read at start, and applied at once through them.
public class SettingsUI : MonoBehaviour
{
    [SerializeField] Button[] qualityButtons;
    [SerializeField] Button[] controlButtons;
    [SerializeField] Text volumeField;
    [SerializeField] GameObject smokeCheck;

    void OnEnable()
    {
        updateView();
    }

    public void onClick_quality(int level)
    {
        PlayerPrefs.SetInt("indexQuality", level);
        QualityManager.SetQualityLevel(level);
        updateView();
    }

    public void onClick_volume(float step)
    {
        // The step is added to the live listener volume and clamped to 0..1, e.g. 0.9 with a step
        // of 0.2 stores 1, and 0.1 with -0.2 stores 0.
        PlayerPrefs.SetFloat("VolumeLevel", Mathf.Clamp01(AudioListener.volume + step));
        Singleton<GameManager>.Instance.InitSound();
        updateView();
    }

    public void onClick_controls(int state)
    {
        PlayerPrefs.SetInt("controllSettings", state);
        Singleton<GameManager>.Instance.setControlSettings();
        updateView();
    }

    public void onClick_smoke()
    {
        // Both smoke keys get 1 while particle effects are off and 0 while they are on, read
        // before setSmokeSettings runs.
        int state = RCC_Settings.Instance.dontUseAnyParticleEffects ? 1 : 0;
        PlayerPrefs.SetInt("ToggleSmoke", state);
        PlayerPrefs.SetInt("smokeSetting", state);
        Singleton<GameManager>.Instance.setSmokeSettings();
        updateView();
    }

    void updateView()
    {
        for (int i = 0; i < qualityButtons.Length; i++)
            qualityButtons[i].interactable = i != PlayerPrefs.GetInt("indexQuality", 1);
        for (int i = 0; i < controlButtons.Length; i++)
            controlButtons[i].interactable = i != PlayerPrefs.GetInt("controllSettings", 0);
        volumeField.text = (AudioListener.volume * 100).ToString("0") + "%";
        smokeCheck.SetActive(!RCC_Settings.Instance.dontUseAnyParticleEffects);
    }
}
