using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class UIListMenu : MonoBehaviour
{
    public VerticalLayoutGroup listMenu;
    
    int selectedIndex = 0;
    Color activeColor;

    InputAction navigateAction;
    InputAction selectAction;

    public GameObject creditsPrefab;
    public GameObject optionsMenuPrefab;
    
    // Section for Audio & Visuals

    public AudioSource selectionChime; 
    public AudioSource confirmationChime; 
    public Image fadeImage;

    public GameObject[] masks;

    void Awake()
    {
        // Setup Input Actions
        navigateAction = new InputAction("Navigate");
        // One 1D axis reads down as +1 and up as -1, so keyboard keys and the d-pad share one
        // handler.
        navigateAction.AddCompositeBinding("1DAxis")
            .With("Positive", "<Keyboard>/downArrow")
            .With("Negative", "<Keyboard>/upArrow")
            .With("Positive", "<Keyboard>/s")
            .With("Negative", "<Keyboard>/w")
            .With("Positive", "<Gamepad>/dpad/down") // Standard
            .With("Negative", "<Gamepad>/dpad/up");  // Standard

        selectAction = new InputAction("Select");
        selectAction.AddBinding("<Keyboard>/enter");
        selectAction.AddBinding("<Keyboard>/space");
        // South button for all gamepads (Xbox, PlayStation, etc.)
        selectAction.AddBinding("<Gamepad>/buttonSouth"); 
    }

    void Start()
    { 
        // Until this runs in Start, activeColor stays at its default, so the highlight colour
        // depends on Start having run.
        ColorUtility.TryParseHtmlString("#E7CC8D", out activeColor);

        if (listMenu == null)
        {
            listMenu = GetComponentInChildren<VerticalLayoutGroup>();
        }

        UpdateMenuVisuals();
    }

    void OnEnable()
    {
        navigateAction.Enable();
        selectAction.Enable();

        // Subscribing on every enable pairs with the unsubscribe in OnDisable, so handlers never
        // stack up across toggles.
        navigateAction.performed += OnNavigate;
        selectAction.performed += OnSelect;
    }

    void OnDisable()
    {
        navigateAction.performed -= OnNavigate;
        selectAction.performed -= OnSelect;
        
        navigateAction.Disable();
        selectAction.Disable();
    }

    void OnNavigate(InputAction.CallbackContext context)
    {
        float val = context.ReadValue<float>();
        
        // Don't navigate if the stick is just sitting in the center
        if (val == 0) return; 

        // Only the sign matters, so each press moves exactly one item whatever the magnitude.
        ChangeIndex(val > 0 ? 1 : -1);
        
        // AUDIO: Play hover/navigation sound ONLY if a sound is assigned
        if (selectionChime != null) selectionChime.Play();
    }

    void OnSelect(InputAction.CallbackContext context)
    {
        // AUDIO: Play confirmation sound ONLY if a sound is assigned
        if (confirmationChime != null) confirmationChime.Play();
        
        ExecuteAction();
    }

    void ChangeIndex(int direction)
    {
        int count = listMenu.transform.childCount;
        
        // Adding count before the modulo keeps the result non-negative when moving up from 0: (0 -
        // 1 + 4) % 4 = 3 wraps to the last item. With zero children this divides by zero.
        selectedIndex = (selectedIndex + direction + count) % count;

        UpdateMenuVisuals(); 
    }

    void UpdateMenuVisuals()
    {
        // Loop through all children to update visual states
        for (int i = 0; i < listMenu.transform.childCount; i++)
        {
            Transform child = listMenu.transform.GetChild(i);
            bool isActive = (i == selectedIndex);

            // 1. Colore Testo: Use GetComponentInChildren to find the text at any level
            TextMeshProUGUI text = child.GetComponentInChildren<TextMeshProUGUI>();
            if (text != null)
            {
                text.color = isActive ? activeColor : Color.white;
            }

            // 2. Logica Freccia: Usiamo un riferimento diretto per evitare errori
            Transform indicator = child.Find("ItemIndicator");
            // Every menu child must have a child named "ItemIndicator"; Find returns null
            // otherwise and this line throws.
            indicator.gameObject.SetActive(isActive);

            // 3. Logica Background Voce Selezionata
            // Use 'true' to find inactive children
            Image img = child.GetComponentInChildren<Image>(true); 
            Debug.Log($"Item {i} icon: {img != null}, {isActive}");
            if (img != null) 
            {
                img.enabled = isActive;
            }
        
                // Show the mask matching the selected item
                SelectMask(selectedIndex);

        }
    }

    void ExecuteAction()
    {
        // The MenuAction values match the child order of the list and the itemIndex values set on
        // the hover handlers.
        switch ((MenuAction)selectedIndex)
        {
            case MenuAction.Start: StartGame(); break;
            case MenuAction.Options: OpenOptions(); break;
            case MenuAction.Credits: OpenCredits(); break;
            case MenuAction.Quit: QuitGame(); break;
        }
    }

    public IEnumerator ChangeScene()
    {
        // The one-second wait matches the one-second fade started just before, so the scene loads
        // once the screen is covered.
        yield return new WaitForSeconds(1f);
        SceneManager.LoadScene("LVL2");
    }

    public void StartGame()
    {
        Debug.Log("Starting Game...");
        // Input stays off through the fade, so a second confirm starts no second load.
        navigateAction.Disable();
        selectAction.Disable();
        StartFadeIn(fadeImage, 1.0f);
        StartCoroutine(ChangeScene());
    }

    void OpenOptions()
    {
        if (optionsMenuPrefab != null)
        {
            navigateAction.Disable();
            selectAction.Disable();

            GameObject instance = Instantiate(optionsMenuPrefab);
            Debug.Log("Instantiated Options Menu Prefab.");

            // Get the Script
            OptionsUI logic = instance.GetComponent<OptionsUI>();
            
            if (logic != null)
            {
                // Subscribe to the close event
                // This ensures that when Options is closed, we run the restore logic
                logic.OnOptionsClosed += HandleOptionsClosed;
            }
            else
            {
                Debug.LogWarning("OptionsUI script not found on the prefab root!");
                // With no OptionsUI there is no close event to turn navigation back on, so it is
                // restored here.
                navigateAction.Enable();
                selectAction.Enable();
            }
        }
    }

    void OpenCredits()
    {
        if (creditsPrefab != null)
        {
            // Disable navigation
            navigateAction.Disable();
            selectAction.Disable();

            // 1. INSTANTIATE
            GameObject instance = Instantiate(creditsPrefab);
            
            // 2. GET THE LOGIC
            CreditsUI logic = instance.GetComponent<CreditsUI>();
            
            if (logic != null)
            {
                // We listen for the "Closed" event.
                // This ensures the "Restore" logic runs regardless of HOW it was closed.
                logic.OnCreditsClosed += HandleCreditsClosed;
                // The early return keeps navigation off until HandleCreditsClosed runs.
                return;
            }

            // This is reached only when the credits prefab has no CreditsUI.
            navigateAction.Enable();
            selectAction.Enable();
        }
    }

    void QuitGame()
    { 
        Application.Quit();
    }

    void HandleOptionsClosed()
    {
        // Restore Inputs (control back to the list menu)
        navigateAction.Enable();
        selectAction.Enable();

        // FOCUS RESTORATION (Interactivity)
        // Only now do we let the user click/navigate again.
        
        Debug.Log($"Fan Menu is now active again.");
    }

    void HandleCreditsClosed()
    {
        // Restore Inputs (control back to the list menu)
        navigateAction.Enable();
        selectAction.Enable();

        // FOCUS RESTORATION (Interactivity)
        // Only now do we let the user click/navigate again.
        
        Debug.Log($"Fan Menu is now active again.");
    }

    /// <summary>
    /// Click path: selects and runs the action at once, unlike HighlightSelection, which only moves
    /// the highlight.
    /// </summary>
    public void SetSelection(int index)
    {
        // Out-of-range indices are ignored, so a stale hover or click index cannot point past the
        // list.
        if (index < 0 || index >= listMenu.transform.childCount) return;

        selectedIndex = index;
        UpdateMenuVisuals();

        // AUDIO: Play confirmation sound only if one is assigned in the Hierarchy
        if (confirmationChime != null) confirmationChime.Play();

        ExecuteAction();
    }

    public void HighlightSelection(int index)
    {
        if (index < 0 || index >= listMenu.transform.childCount) return;

        selectedIndex = index;
        UpdateMenuVisuals();

        // AUDIO: Play navigation sound only if one is assigned
        if (selectionChime != null) selectionChime.Play();
    }

    /// <summary>
    /// The masks array is indexed like the menu items; an index past its length only logs a warning
    /// and leaves the masks unchanged.
    /// </summary>
    public void SelectMask(int index) {
        // Check if index is valid
        if (index < 0 || index >= masks.Length) {
            Debug.LogWarning($"Indice non valido!");
            return;
        }

        for (int i = 0; i < masks.Length; i++) {
            // The comparison returns true only for the matching index
            masks[i].SetActive(i == index);
        }
    }

    public void StartFadeIn(Image panelImage, float duration)
    {
        // Ensure the object is active so the coroutine can run
        panelImage.gameObject.SetActive(true);
        StartCoroutine(FadeImageRoutine(panelImage, duration));
    }

    private IEnumerator FadeImageRoutine(Image img, float duration)
    {
        float currentTime = 0f;
        Color startColor = img.color;
        // Time.deltaTime can push currentTime past duration, so Lerp clamps the last step to alpha
        // 1. A duration of zero or less skips the loop and leaves the colour unchanged.
        while (currentTime < duration) {
            currentTime += Time.deltaTime;
            // 0 to 1 is Fade In, 1 to 0 is Fade Out
            float alpha = Mathf.Lerp(0f, 1f, currentTime / duration);
            // Only alpha changes; RGB is kept from the image's colour at the start.
            img.color = new Color(startColor.r, startColor.g, startColor.b, alpha);
            yield return null;
        }
    }
}
