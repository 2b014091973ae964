/*
 * Provides a coroutine that the caller must start with StartCoroutine. It optionally plays the
 * growth sound, then grows the scale from 0.1 to full size over growDuration seconds of scaled
 * time and ends exactly at 1.
 */
using System.Collections;
using UnityEngine;

public class Mutator : MonoBehaviour
{
    public AudioClip growthSound;
    public float growDuration = 1f;

    // Grows the monster from small to full size on scaled time
    public IEnumerator GrowUp(bool playSound)
    {
        if (playSound)
        {
            AudioManager.Instance.PlayOneoffSound(growthSound, 1f, 1f);
        }
        // Steps by frame time over growDuration: with 0.05-second frames and a growDuration of 1,
        // growth takes about 20 frames, and it does not advance while the time scale is zero.
        for (float t = 0; t < 1f; t += Time.deltaTime / growDuration)
        {
            transform.localScale = Vector3.one * Mathf.Lerp(0.1f, 1f, t);
            yield return null;
        }
        transform.localScale = Vector3.one;
    }
}
