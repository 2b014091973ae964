/*
 * Plays music on one source, reached through Instance. NewRandomClip picks any index of
 * musicClips. NewMissionMusic restarts the source at full volume. FadeOutMusic runs a coroutine
 * that lowers the volume to zero and then stops the source.
 */
using System.Collections;
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    // Singleton
    public static MusicManager Instance;

    public AudioSource musicSource;
    public AudioClip[] musicClips;

    private void Awake()
    {
        Instance = this;
    }

    public AudioClip NewRandomClip()
    {
        // The upper bound of the integer Random.Range is excluded, so every index can come up; an
        // empty array would throw.
        return musicClips[Random.Range(0, musicClips.Length)];
    }

    public void NewMissionMusic(AudioClip clip)
    {
        musicSource.clip = clip;
        musicSource.volume = 1f;
        musicSource.Play();
    }

    public void FadeOutMusic(float duration)
    {
        StartCoroutine(FadeOut(duration));
    }

    private IEnumerator FadeOut(float duration)
    {
        // Uses unscaled time, so the fade still advances while the time scale is zero; with a
        // duration of zero, the loop is skipped and the music stops at once.
        for (float t = 0; t < duration; t += Time.unscaledDeltaTime)
        {
            musicSource.volume = 1f - t / duration;
            yield return null;
        }
        musicSource.volume = 0f;
        musicSource.Stop();
    }
}
