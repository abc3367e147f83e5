/*
 * Runs an options menu whose sliders read and write volume levels through
 * UserGameSettings.Instance, playing a chime on each change. A Back action bound to Escape and the
 * gamepad east button closes the menu: CloseMenu raises OnOptionsClosed and then destroys the menu
 * object. Awake must create that action before OnEnable enables it, which Unity's call order
 * provides.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;
using System;

public class OptionsUI : MonoBehaviour
{
    public event Action OnOptionsClosed;

    [Header("Volume Sliders")]
    public Slider musicSlider;
    public Slider sfxSlider;
    public GameObject firstObjectFocus;

    public GameObject commandsWindow, creditsWindow;
    private InputAction backAction;
    public AudioSource selectionChime;
    public AudioSource confirmationChime;

    void Start()
    {
        // Values are assigned before the listeners are added, so opening the menu neither plays
        // the chime nor writes the levels back.
        musicSlider.value = UserGameSettings.Instance.GetLevel("MusicVol");
        sfxSlider.value = UserGameSettings.Instance.GetLevel("SFXVol");

        musicSlider.onValueChanged.AddListener((val) => 
        {
            selectionChime.Play();
            UserGameSettings.Instance.SetVolume("MusicVol", val);
        });

        sfxSlider.onValueChanged.AddListener((val) => 
        {
            selectionChime.Play();
            UserGameSettings.Instance.SetVolume("SFXVol", val);
        });

        // Clearing the selection first makes the next call a real change even when
        // firstObjectFocus was already selected, so it gets a fresh select event for keyboard and
        // gamepad navigation.
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(firstObjectFocus);

    }

    void Awake()
    {
        backAction = new InputAction("Back", InputActionType.Button);
        backAction.AddBinding("<Keyboard>/escape");

        backAction.AddBinding("<Gamepad>/buttonEast");
        // Subscribed once, so enabling again does not call CloseMenu twice per press.
        backAction.performed += ctx => CloseMenu();
    }

    void OnEnable()
    {
        backAction.Enable();
    }
    void OnDisable()
    {
        backAction.Disable();
    }
    public void CloseMenu()
    {
        // Listeners run while the menu still exists; Destroy takes effect at the end of the frame.
        OnOptionsClosed?.Invoke();
        Destroy(gameObject);
    }

    public void OpenCommandsWindow() => commandsWindow.SetActive(true);
    public void CloseCommandWindow() => commandsWindow.SetActive(false);

    public void OpenCreditsWindow() => creditsWindow.SetActive(true);
    public void CloseCreditsWindow() => creditsWindow.SetActive(false);
}
