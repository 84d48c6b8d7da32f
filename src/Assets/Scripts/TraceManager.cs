/*
 * Sets up a race track scene. Awake registers the static Instance, picks the lap limit for
 * tutorial, campaign or normal mode, and chooses a music clip. Start resets the Regulation timer,
 * mirrors the track texture when renderReverse is set, and starts looping random music. It relies
 * on the Regulation, QuestManager, CampainManager, GameData and GameManager instances existing
 * before its Awake runs.
 */
using System.Collections;
using UnityEngine;
using QuestSystem;

public class TraceManager : MonoBehaviour
{
    public static TraceManager Instance;

    public bool renderReverse;
    public Renderer renderer;
    public int numberMaterial;

    public AudioClip[] clips;
    AudioSource soundSource;
    public RaceUIPauseButton PauseButton;
    [HideInInspector]
    public PauseM Pause;

    public InTraceMode InTraceMode = InTraceMode.DONT_PAUSE;

    private void Awake()
    {
        Instance = this;

        // Reversed scenes
        renderReverse = Regulation.Instance.GetTypeTrace() == TypeTrace.REVERSE ? false : true;

        // When both flags are set the tutorial takes precedence over the campaign, and only the
        // normal path reads the trace's MaxLaps.
        if (!QuestManager.Instance.IsTraceTutorial && !CampainManager.Instance.IsACampain)
        {
            Singleton<GameManager>.Instance.SetMaxLap(GameData.Instance.GameDataBase.GetTraceById(Singleton<GameManager>.Instance.CurrentTraceId).MaxLaps);
        }
        else if (QuestManager.Instance.IsTraceTutorial)
        {
            Singleton<GameManager>.Instance.SetMaxLap(1);
        }
        else if (CampainManager.Instance.IsACampain)
        {
            Singleton<GameManager>.Instance.SetMaxLap(GameData.Instance.GameDataBase.ChaptersCampain[CampainManager.Instance.CurrentChapter].QuestCampain[CampainManager.Instance.CurrentQuest].Laps);
        }

        soundSource = GetComponent<AudioSource>();

        if (clips.Length > 0)
        {
            soundSource.clip = clips[UnityEngine.Random.Range(0, clips.Length)];
        }
    }

    void Start()
    {
        Regulation.Instance.TimerStop();

        // Overwrites any inspector-assigned button with the first one found in the scene.
        PauseButton = FindObjectOfType(typeof(RaceUIPauseButton)) as RaceUIPauseButton;

        // Reversed scenes
        if (renderer != null)
        {
            // sharedMaterials changes the material asset itself, so every renderer using it is
            // affected.
            if (renderReverse)
                renderer.sharedMaterials[numberMaterial].SetTextureScale("_MainTex", new Vector2(-1, 1));
            else
                renderer.sharedMaterials[numberMaterial].SetTextureScale("_MainTex", new Vector2(1, 1));
        }

        if (clips.Length > 0)
        {
            // Picks again, replacing the clip chosen in Awake. Random.Range with ints excludes
            // clips.Length, so every index is valid.
            soundSource.clip = clips[UnityEngine.Random.Range(0, clips.Length)];
            soundSource.Play();

            StartCoroutine(MusicRandomizer());
        }
    }

    public void EnablePause()
    {
        PauseButton.clickMyButton();
    }

    public void InPauseToMenu()
    {
        PauseButton.ContinueButton();
    }

    public void GoToGarage()
    {
        Loader.Instance.LoadGarage();
        Loader.Instance.SetType(10);
    }

    IEnumerator MusicRandomizer()
    {
        while (true)
        {
            // Waits the full clip length in scaled time, so a zero time scale holds back the next
            // switch, and the same clip may be picked again.
            yield return new WaitForSeconds(soundSource.clip.length);

            if (clips != null && clips.Length > 0)
            {
                soundSource.clip = clips[UnityEngine.Random.Range(0, clips.Length)];
                soundSource.Play();
            }
        }
    }
}
