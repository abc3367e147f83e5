/*
 * Drives two exposed AudioMixer parameters from two UI sliders, converting between the sliders'
 * linear 0–1 range and decibels. Start copies the mixer's current levels onto the sliders before
 * subscribing, so that first assignment does not write back to the mixer.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class OptionsSettings : MonoBehaviour
{
    public AudioMixer mainMixer;

    public Slider musicSlider;
    public Slider sfxSlider;

    [SerializeField] private float maxDecibels;
    [Header("Volume Settings")]
    [SerializeField] private float minDecibels = -80f;

    void Start()
    {
        InitializeSliders();
        musicSlider.onValueChanged.AddListener(SetMusicVolume);
        sfxSlider.onValueChanged.AddListener(SetSFXVolume);
    }

    private void InitializeSliders()
    {
        if (mainMixer.GetFloat("MusicVol", out float musicDb)) musicSlider.value = DbToLinear(musicDb);
        if (mainMixer.GetFloat("SFXVol", out float sfxDb)) sfxSlider.value = DbToLinear(sfxDb);
    }

    public void SetMusicVolume(float value) => mainMixer.SetFloat("MusicVol", LinearToDb(value));
    public void SetSFXVolume(float value) => mainMixer.SetFloat("SFXVol", LinearToDb(value));

    /// <summary>
    /// Clamping to 0.0001 puts the floor at -80 dB (log10 of 0.0001 is -4, times 20) and avoids the
    /// log of zero; 0.5 gives about -6 dB and 1 gives 0 dB.
    /// </summary>
    private float LinearToDb(float linear) => Mathf.Log10(Mathf.Clamp(linear, 0.0001f, 1f)) * 20;
    private float DbToLinear(float db) => Mathf.Pow(10, db / 20);
}
