/*
 * Keeps one music player alive across scene loads and switches tracks on it. The first instance
 * survives and later duplicates destroy themselves in Awake. A switch during playback fades the
 * current track out first.
 */
using UnityEngine;

public class CompositorSystem : MonoBehaviour
{
    [Header("Настройки воспроизведения звука")]
    [SerializeField] private float FadeSpeed = 0.5f;
    public static CompositorSystem instance;
    private AudioSource audioSource;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);

        audioSource = GetComponent<AudioSource>();
    }

    public void PlayMusic(AudioClip audio, bool loop)
    {
        // With nothing playing, the new clip starts at once with no fade.
        if (audioSource.isPlaying)
        {
            StartCoroutine(FadeOutAndChangeMusic(audio, loop));
        }
        else
        {
            audioSource.clip = audio;
            audioSource.loop = loop;
            audioSource.Play();
        }
    }

    private System.Collections.IEnumerator FadeOutAndChangeMusic(AudioClip newAudio, bool loop)
    {
        // Volume drops FadeSpeed per second; at 0.5, a fade from full volume takes about 2 s.
        // Volume is then set back to 1 for the new clip.
        while (audioSource.volume > 0f)
        {
            audioSource.volume -= FadeSpeed * Time.deltaTime;
            yield return null;
        }

        audioSource.Stop();
        audioSource.volume = 1f;
        audioSource.clip = newAudio;
        audioSource.loop = loop;
        audioSource.Play();
    }
}
