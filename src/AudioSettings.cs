/*
 * Loads a music volume and an effects volume from PlayerPrefs, clamps them to 0..1, puts them on
 * optional UI sliders and writes them to exposed AudioMixer parameters as decibels. Later changes
 * come in through SetMusicVolume and SetEffectsVolume, either from slider listeners or from other
 * code. Each change updates the property, the mixer, the slider and the saved preference, in that
 * order. The static instance is set in Awake, but saved values are read only in Start, so a caller
 * reading the volumes before Start gets 0.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class AudioSettings : MonoBehaviour
{
    /// <summary>
    /// Set in Awake with no duplicate check, so the last AudioSettings to wake is the one reachable
    /// here.
    /// </summary>
    public static AudioSettings instance;

    private const string MusicKey = "Audio.MusicVolume";
    private const string EffectsKey = "Audio.EffectsVolume";
    /// <summary>
    /// Floor for the mixer attenuation, also used when the volume counts as silent.
    /// </summary>
    private const float MinDecibels = -80f;

    [Header("Микшер")]
    [SerializeField] private AudioMixer audioMixer;
    [SerializeField] private string musicParameter = "Music";
    [SerializeField] private string effectsParameter = "Effects";

    [Header("Громкость при первом запуске")]
    [SerializeField, Range(0f, 1f)] private float defaultMusicVolume = 0.5f;
    [SerializeField, Range(0f, 1f)] private float defaultEffectsVolume = 0.5f;

    [Header("Слайдеры настроек (необязательно)")]
    [SerializeField] private Slider musicSlider;
    [SerializeField] private Slider effectsSlider;

    public float MusicVolume { get; private set; }
    public float EffectsVolume { get; private set; }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // GetFloat returns the inspector default when the key was never saved, and the clamp keeps
        // an out-of-range saved value inside 0..1.
        MusicVolume = Mathf.Clamp01(PlayerPrefs.GetFloat(MusicKey, defaultMusicVolume));
        EffectsVolume = Mathf.Clamp01(PlayerPrefs.GetFloat(EffectsKey, defaultEffectsVolume));

        // Sliders are filled before the listeners are attached and without notifying, so the
        // initial sync does not trigger a save.
        PrepareSlider(musicSlider, MusicVolume);
        PrepareSlider(effectsSlider, EffectsVolume);

        ApplyVolume(musicParameter, MusicVolume);
        ApplyVolume(effectsParameter, EffectsVolume);

        if (musicSlider != null)
        {
            musicSlider.onValueChanged.AddListener(SetMusicVolume);
        }

        if (effectsSlider != null)
        {
            effectsSlider.onValueChanged.AddListener(SetEffectsVolume);
        }
    }

    private void PrepareSlider(Slider slider, float volume)
    {
        if (slider == null)
        {
            return;
        }

        // Forcing a continuous 0..1 range lets the slider value be used directly as the linear
        // volume.
        slider.wholeNumbers = false;
        slider.minValue = 0f;
        slider.maxValue = 1f;
        slider.SetValueWithoutNotify(volume);
    }

    public void SetMusicVolume(float volume)
    {
        // SetValueWithoutNotify below keeps this setter from being called again through the
        // slider's onValueChanged.
        MusicVolume = Mathf.Clamp01(volume);
        ApplyVolume(musicParameter, MusicVolume);

        if (musicSlider != null)
        {
            musicSlider.SetValueWithoutNotify(MusicVolume);
        }

        PlayerPrefs.SetFloat(MusicKey, MusicVolume);
        // Writes to disk on every change, which includes each step of a slider drag.
        PlayerPrefs.Save();
    }

    public void SetEffectsVolume(float volume)
    {
        EffectsVolume = Mathf.Clamp01(volume);
        ApplyVolume(effectsParameter, EffectsVolume);

        if (effectsSlider != null)
        {
            effectsSlider.SetValueWithoutNotify(EffectsVolume);
        }

        PlayerPrefs.SetFloat(EffectsKey, EffectsVolume);
        PlayerPrefs.Save();
    }

    private void ApplyVolume(string parameter, float volume)
    {
        if (audioMixer == null)
        {
            Debug.LogWarning("AudioSettings: не назначен Audio Mixer.", this);
            return;
        }

        if (string.IsNullOrEmpty(parameter))
        {
            Debug.LogWarning("AudioSettings: не задано имя параметра микшера.", this);
            return;
        }

        // Converts linear volume with 20·log10(v): 1 gives 0 dB and 0.5 gives about -6.02 dB. At
        // 0.0001 the formula already reaches -80, so anything at or below it maps to the floor,
        // and log10(0) is never taken.
        float decibels = volume <= 0.0001f
            ? MinDecibels
            : Mathf.Clamp(Mathf.Log10(volume) * 20f, MinDecibels, 0f);

        // SetFloat returns false when no exposed parameter has this name.
        if (!audioMixer.SetFloat(parameter, decibels))
        {
            Debug.LogWarning(
                $"AudioSettings: не удалось установить параметр '{parameter}'. " +
                "Проверь имя в Exposed Parameters микшера.",
                this);
        }
    }

    public float GetMusicVolume()
    {
        return MusicVolume;
    }

    public float GetEffectVolume()
    {
        return EffectsVolume;
    }

    /// <summary>
    /// Detaches the listeners that Start attached, so the sliders stop calling into a destroyed
    /// component.
    /// </summary>
    private void OnDestroy()
    {
        if (musicSlider != null)
        {
            musicSlider.onValueChanged.RemoveListener(SetMusicVolume);
        }

        if (effectsSlider != null)
        {
            effectsSlider.onValueChanged.RemoveListener(SetEffectsVolume);
        }
    }
}
