/*
 * Plays the clip at the given index on one AudioSource, stopping whatever is playing and picking a
 * random pitch between 0.8 and 1.1.
 */
using UnityEngine;

public class CharacterAudioEffects: MonoBehaviour
{
    [SerializeField] AudioSource audioSource;

    [SerializeField] AudioClip[] _audio;
    public void PlayEffect(int num)
    {
        if (audioSource.isPlaying)
        {
            audioSource.Stop();
        }
        audioSource.clip = _audio[num];
        audioSource.pitch = Random.Range(0.8f, 1.1f);
        audioSource.Play();
    }

}
