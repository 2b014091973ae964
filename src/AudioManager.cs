/*
 * Acts as the shared sound point once it has awoken and set Instance. Muting sets the mixer's
 * GameSFX parameter to -80 or back to 0. One-off clips all play on one source, and the pitch set
 * for a clip stays on that source until the next call.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    // Singleton
    public static AudioManager Instance;

    public AudioMixerGroup sfxGameGroup;
    public AudioSource oneoffSource;

    private void Awake()
    {
        Instance = this;
    }

    public void MuteGameSFX(bool mute)
    {
        sfxGameGroup.audioMixer.SetFloat("GameSFX", mute ? -80f : 0f);
    }

    public void PlayOneoffSound(AudioClip clip, float volume, float pitch)
    {
        oneoffSource.pitch = pitch;
        oneoffSource.PlayOneShot(clip, volume);
    }
}
