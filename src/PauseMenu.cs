/*
 * Pauses and resumes the game from the Pause input action or UI buttons by setting Time.timeScale
 * and the cursor lock. It also switches between the main pause panel and the options panel. The
 * options slider sets the mixer's MasterVol parameter in decibels. Panel pop-in tweens use
 * unscaled time, so they still play while time is frozen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.Audio;
using UnityEngine.InputSystem;

public class PauseMenu : MonoBehaviour
{
    [Header("Pannelli UI")]
    public GameObject mainPausePanel;    
    public GameObject optionsSubPanel;   
    public CanvasGroup currentCanvasGroup;

    [Header("Configurazione Audio")]
    public AudioMixer mainMixer;         
    public Slider volumeSlider;          
    public AudioSource audioSource;      
    public AudioClip clickSound;         

    /// <summary>
    /// Tracks the state for TogglePause; it is changed only in ActivatePause and ResumeGame.
    /// </summary>
    private bool isPaused = false;       
    private InputSystem_Actions inputActions; 

    private void Awake()
    {
        inputActions = new InputSystem_Actions();
        inputActions.Player.Pause.performed += ctx => TogglePause();

        if (volumeSlider != null)
        {
            volumeSlider.onValueChanged.AddListener(SetVolume);
        }

        // The menu starts hidden; optionsSubPanel is not touched here and keeps its scene state
        // until ResumeGame or a panel switch.
        mainPausePanel.SetActive(false);
    }

    private void OnEnable() => inputActions.Player.Enable();
    private void OnDisable() => inputActions.Player.Disable();

    public void TogglePause()
    {
        if (isPaused)
        {
            ResumeGame();
        }
        else
        {
            ActivatePause();
        }
    }

    public void ActivatePause()
    {
        isPaused = true;
        // A timeScale of 0 freezes scaled-time tweens and physics, which is why the panel
        // animation below uses unscaled time.
        Time.timeScale = 0f;
        mainPausePanel.SetActive(true);

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        AnimatePanelIn(mainPausePanel);
    }

    public void ResumeGame()
    {
        isPaused = false;
        Time.timeScale = 1f;

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        mainPausePanel.SetActive(false);
        // Both panels are hidden, so resuming from the options screen leaves nothing on screen.
        optionsSubPanel.SetActive(false); 
    }

    public void OpenOptions()
    {
        PlayClickSound();
        mainPausePanel.SetActive(false); 
        optionsSubPanel.SetActive(true);  
        AnimatePanelIn(optionsSubPanel);
    }

    public void CloseOptions()
    {
        PlayClickSound();
        optionsSubPanel.SetActive(false);
        mainPausePanel.SetActive(true);
        AnimatePanelIn(mainPausePanel);
    }

    public void SetVolume(float sliderValue)
    {
        // The slider is clamped to 0.0001–1 and turned into decibels. For example, 1 gives 0 dB,
        // 0.5 gives about -6 dB, and 0 or below clamps to -80 dB.
        float db = Mathf.Log10(Mathf.Clamp(sliderValue, 0.0001f, 1f)) * 20f;
        mainMixer.SetFloat("MasterVol", db);
    }

    private void AnimatePanelIn(GameObject panel)
    {
        panel.transform.localScale = Vector3.one * 0.8f;
        // SetUpdate(true) lets the scale-up run while timeScale is 0.
        panel.transform.DOScale(Vector3.one, 0.25f)
             .SetEase(Ease.OutBack)
             .SetUpdate(true);
    }

    public void PlayClickSound()
    {
        if (audioSource && clickSound)
        {
            audioSource.PlayOneShot(clickSound);
        }
    }

    public void QuitGame()
    {
        PlayClickSound();
        Application.Quit();
    }
}
