/*
 * Turns slider values into decibels on the music and sound-effect mixer parameters.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class SetVolume : MonoBehaviour
{
    public AudioMixerGroup mixer;
    public AudioMixerGroup mixer2;

    public Slider musicSlider;
    public Slider SfxSlider;
    
    public void SetLevel(float sliderValue)
    {
        // For example, 20·log10(0.5) gives about -6 dB, and 1 gives 0 dB.
        mixer.audioMixer.SetFloat("MusicVol", Mathf.Log10(sliderValue)* 20);
    }
    public void SetLevel2(float sliderValue)
    {
        mixer2.audioMixer.SetFloat("SFXVol", Mathf.Log10(sliderValue)* 20);
    }
}
