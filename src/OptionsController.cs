/*
 * Links two UI sliders to the AudioSettings singleton. Start copies the stored music and effect
 * volumes into the sliders, and the two setters forward slider changes. Each step does nothing
 * when no instance exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsController : MonoBehaviour
{
    [SerializeField] private Slider MusicSlider;
    [SerializeField] private Slider EffectSlider;

    AudioSettings audioSettings;

    private void Start()
    {
        if(AudioSettings.instance != null)
        {
            audioSettings = AudioSettings.instance;
            MusicSlider.value = audioSettings.GetMusicVolume();
            EffectSlider.value = audioSettings.GetEffectVolume();
        }
    }

    public void SetMusicVolume(float set)
    {
        if (AudioSettings.instance != null)
        {
            AudioSettings.instance.SetMusicVolume(set);
        }
    }
    public void SetEffectsVolume(float set)
    {
        if (AudioSettings.instance != null)
        {
            AudioSettings.instance.SetEffectsVolume(set);
        }
    }

}
