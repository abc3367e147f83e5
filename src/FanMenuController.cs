using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Rendering;


public class FanMenuController : MonoBehaviour
{
    [Header("Settings")]
    public int totalItems = 3;
    public float angleSpacing = 15f;
    public float smoothTime = 0.2f;

    public GameObject optionsMenuPrefab;
    public GameObject creditsPrefab;

    public AudioSource selectionChime;
    public AudioSource confirmationChime;

    /// <summary>
    /// Index order is Start 0, Options 1, Credits 2, Quit 3, matching the MenuAction cast in
    /// OnNavigate.
    /// </summary>
    private int currentIndex =0;
    private float targetAngle = 0f;
    private float currentVelocity = 0f;
    private Animator animator;
    private InputAction navigateAction;
    private List<TextMeshProUGUI> menuLabels = new List<TextMeshProUGUI>();

    public Image fadeImage;

    void Awake()
    {
        navigateAction = new InputAction("Navigate");

        // Keyboard (Arrows OR W/S), D-Pad and Mouse Wheel in one composite
        var navigateAxis = navigateAction.AddCompositeBinding("1DAxis");
        navigateAxis.With("Positive", "<Keyboard>/downArrow");
        navigateAxis.With("Negative", "<Keyboard>/upArrow");
        navigateAxis.With("Positive", "<Keyboard>/s");
        navigateAxis.With("Negative", "<Keyboard>/w");
        navigateAxis.With("Positive", "<Gamepad>/dpad/down");
        navigateAxis.With("Negative", "<Gamepad>/dpad/up");
        navigateAxis.With("Negative", "<Mouse>/scroll/down");
        navigateAxis.With("Positive", "<Mouse>/scroll/up");

        var select = navigateAction.AddBinding("<Keyboard>/space");
        // The confirm buttons share this action but read as zero, so they never move the
        // selection; OnNavigate tells them apart by control name.
        select.WithProcessor("scale(factor=0)"); 
        var selectGamepad = navigateAction.AddBinding("<Gamepad>/buttonSouth"); 
        selectGamepad.WithProcessor("scale(factor=0)"); 

        // Labels are gathered from direct children in hierarchy order, so that order must match
        // MenuAction. The first label starts fully visible and the rest are dimmed.
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).TryGetComponent(out TextMeshProUGUI labelFound)) 
            { 
                menuLabels.Add(labelFound); 
                labelFound.alpha = 0.25f; 
            } 
                if(i==0 && labelFound != null)
                {
                    labelFound.alpha = 1f; 
                }
        } 
    }

    void OnEnable()
    {
        navigateAction.Enable();
        // The subscription is removed again in OnDisable so handlers do not stack across enable
        // cycles.
        navigateAction.performed += OnNavigate;
    }

    void OnDisable()
    {
        navigateAction.performed -= OnNavigate;
        navigateAction.Disable();
    }

    void OnNavigate(InputAction.CallbackContext context)
    {
        float input = context.ReadValue<float>();

        // Button check: check the control name directly
        if (context.control.name == "space" || context.control.name == "buttonSouth")
        {
            confirmationChime.Play();
            
            switch ((MenuAction)currentIndex)
            {
                case MenuAction.Start: StartGame(); break;
                case MenuAction.Options: OpenOptions(); break;
                case MenuAction.Credits: OpenCredits(); break;
                case MenuAction.Quit: QuitGame(); break;
                default: Debug.Log("Unknown selection"); break;
            }
            return; // Stop here so we don't trigger selection change
        }

        // Selection change logic
        if (input > 0)
        {
            ChangeSelection(1);
        }
        else if (input < 0)
        {
            ChangeSelection(-1);
        }
    }

    void ChangeSelection(int direction)
    {
        foreach (TextMeshProUGUI label in menuLabels)
        {
            label.alpha = 0.25f;
        }
        selectionChime.Play();
        currentIndex += direction;
        
        // Clamp the index so it doesn't go off the list

        currentIndex = Mathf.Clamp(currentIndex, 0, totalItems - 1);

        // Convert index to Z-Euler Angle
        // Note: We use -spacing if we want to rotate clockwise
        targetAngle = currentIndex * -angleSpacing;

        menuLabels[currentIndex].alpha =1f;
    }

    // An absolute selector (useful for Prefab or UI clicks)
    public void ChangeSelectionAbs(int index) 
    {

        // Reselecting the current index does nothing, so no chime plays.
        if (index == currentIndex)
        {
            return;
        }
        foreach (TextMeshProUGUI label in menuLabels)
        {
            label.alpha = 0.25f;
        }
        selectionChime.Play();
        // This one clamps to the real label count.
        currentIndex = Mathf.Clamp(index, 0, menuLabels.Count - 1);
        targetAngle = currentIndex * -angleSpacing;
        
        menuLabels[currentIndex].alpha =1f;
        Debug.Log($"Spostato direttamente all'indice: {currentIndex}");
    }

    void Update()
    {
        // Smoothly apply the rotation
        ApplyRotation();
    }

    void ApplyRotation()
    {
        // Smoothly move towards the current target angle
        float smoothedZ = Mathf.SmoothDampAngle(
            transform.eulerAngles.z, 
            targetAngle, 
            ref currentVelocity, 
            smoothTime
        );

        // Apply the rotation around the Z-axis (Spin in the screen plane)
        transform.rotation = Quaternion.Euler(0, 0, smoothedZ);
    }

    public void ReactivateMenu()
    {
        navigateAction.Enable();
    }

    public void OpenOptions()
    {
        if (currentIndex != (int)MenuAction.Options)
        {
            ChangeSelectionAbs((int)MenuAction.Options);
        }
        if (optionsMenuPrefab != null) 
        {
            // 1. Disable the fan menu input (so you don't move the fan while in settings)
            navigateAction.Disable();

            // 2. Instantiate and get the UI script
            GameObject newMenu = Instantiate(optionsMenuPrefab);
            Debug.Log("Instantiated Options Menu Prefab.");
            OptionsUI settings = newMenu.GetComponent<OptionsUI>();
            if (settings != null)
            {
                settings.OnOptionsClosed += HandleOptionsClosed;
            }
            else
            {
                Debug.LogWarning("OptionsUI script not found on the prefab root!");
                navigateAction.Enable();
            }
        }
    }

    public void OpenCredits()
    {
        ChangeSelectionAbs((int)MenuAction.Credits);
        if (currentIndex != (int)MenuAction.Credits)
        {
            ChangeSelectionAbs((int)MenuAction.Credits);
        }
        if (creditsPrefab != null) 
        {
            // 1. Disable the fan menu input (so you don't move the fan while in credits)
            navigateAction.Disable();

            // 2. Instantiate and get the UI script
            GameObject newMenu = Instantiate(creditsPrefab);
            CreditsUI credits = newMenu.GetComponent<CreditsUI>();
            if (credits != null)
            {
                credits.OnCreditsClosed += HandleCreditsClosed;
            }
            else
            {
                navigateAction.Enable();
            }
        }
    }

    public IEnumerator ChangeScene()
    {
        // The wait gives the 1-second fade time to finish before the scene loads.
        yield return new WaitForSeconds(1f);
        SceneManager.LoadScene("LVL1");
    }

    public void StartGame()
    {
        Debug.Log("Starting Game...");
        ChangeSelectionAbs((int)MenuAction.Start);
        // Input stays off through the fade, so a second confirm starts no second load.
        navigateAction.Disable();
        StartFadeIn(fadeImage, 1f);
        StartCoroutine(ChangeScene());
    }

    public void QuitGame()
    {
        Debug.Log("Quitting Game...");
        ChangeSelectionAbs((int)MenuAction.Quit);
        Application.Quit();
    }

    private void HandleOptionsClosed()
    {
        // This is called by the OptionsUI "On Close" event
        navigateAction.Enable();
        Debug.Log("Fan Menu is now active again.");
    }

    private void HandleCreditsClosed()
    {
        // This is called by the CreditsUI "On Close" event
        navigateAction.Enable();
        Debug.Log("Fan Menu is now active again.");
    }

    /// <summary>
    /// Alpha goes from 0 to 1 over duration while RGB is kept. The last step can overshoot, and
    /// Lerp clamps it to 1.
    /// </summary>
    public void StartFadeIn(Image panelImage , float duration)
    {
        panelImage.gameObject.SetActive(true);
        StartCoroutine(FadeImageRoutine(panelImage, duration));
    }

    private IEnumerator FadeImageRoutine(Image img, float duration)
    {
        float currentTime =0f;
        Color startColor = img.color;
        while (currentTime < duration)
        {
            currentTime += Time.deltaTime;
            // currentTime over duration is already 0..1; Lerp only clamps the final frame.
            float normalizedTime = Mathf.Lerp(0f,1f ,currentTime/duration);
            img.color = new Color(startColor.r,startColor.g,startColor.b,normalizedTime);
            yield return null;
        }
    }

}
