/*
 * Keeps one lasting settings object that loads the Master mixer from Resources. It converts
 * volumes between linear slider values and mixer decibels.
 */
using UnityEngine;
using UnityEngine.Audio;

public class UserGameSettings : MonoBehaviour
{
    private static UserGameSettings _instance;

    private AudioMixer _mixer;

    public static UserGameSettings Instance
    {
        get
        {
            // AddComponent runs Awake at once, so _mixer is already loaded when the new instance
            // is returned.
            if (_instance == null)
            {
                GameObject go = new GameObject("UserGameSettings_Manager");
                _instance = go.AddComponent<UserGameSettings>();
                DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void Initialize()
    {
        // Reading Instance before the first scene loads creates the object, so every scene can use
        // it from the start.
        var _ = Instance; 
    }

    private void Awake()
    {
        _mixer = Resources.Load<AudioMixer>("Master");

        if (_mixer == null)
        {
            Debug.LogError("USERGAMESETTINGS: Mixer not found at Resources/Master");
        }
        else
        {
            Debug.Log("USERGAMESETTINGS: Mixer loaded successfully");
        }
    }

    public void SetVolume(string parameter, float sliderValue)
    {
        if (_mixer == null) return;

        // Zero or a negative value gives -80 dB, and positive values are clamped. For example, 0.5
        // gives about -6 dB.
        float db = sliderValue > 0 ? Mathf.Log10(Mathf.Clamp(sliderValue, 0.0001f, 1f)) * 20f : -80f;
        _mixer.SetFloat(parameter, db);
    }

    public float GetLevel(string parameter)
    {
        if (_mixer != null && _mixer.GetFloat(parameter, out float db))
        {
            // This reverses SetVolume: -6.02 dB gives back about 0.5.
            return Mathf.Pow(10f, db / 20f);
        }
        // This default is returned when the mixer failed to load or the parameter cannot be read.
        return 0.75f; 
    }
}
