/*
 * Static sound hub: the sound cues only write to the debug log, the volumes and source lists are
 * shared static fields, and VolumeFader is a coroutine that waits FadeTime seconds and then
 * switches each given source off when fade is "finish", or on for any other value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class AudioController
{
    private const float FadeTime = 1f;

    public static float SoundVolume = 1f;
    public static float MusicVolume = 1f;
    public static List<AudioSource> allSoundAudioSources = new List<AudioSource>();
    public static List<AudioSource> allMusicAudioSources = new List<AudioSource>();

    public static void ClickSound()
    {
        Debug.Log("Sound: click");
    }

    public static void PopupShowSound()
    {
        Debug.Log("Sound: popup show");
    }

    public static void PopupHideSound()
    {
        Debug.Log("Sound: popup hide");
    }

    public static IEnumerator VolumeFader(string fade, List<AudioSource> sources, float volume)
    {
        Debug.Log("Audio fade " + fade + " from volume " + volume);
        yield return new WaitForSeconds(FadeTime);
        foreach (var source in sources)
        {
            // Null or destroyed sources are skipped, and the volume argument is only logged, never
            // applied to a source.
            if (source != null)
                source.enabled = fade != "finish";
        }
    }
}
