/*
 * Each frame casts a ray through the screen center against interactionLayer and remembers the
 * IInteractable on the hit collider. While one is found, the crosshair is tinted and enlarged.
 * Pressing Interact calls OnInteract on whatever the latest frame found, so the press acts on what
 * the crosshair shows.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class PlayerInteraction : MonoBehaviour
{
    [Header("Impostazioni Interazione")]
    public float interactionDistance = 3f;
    public LayerMask interactionLayer;
    public Camera playerCamera;

    [Header("Interfaccia (Drag and Drop)")]
    public Image crosshairImage;
    public Color normalColor = Color.white;
    public Color interactColor = Color.red;
    public Vector3 targetScale = new Vector3(1.2f, 1.2f, 1.2f);

    private InputSystem_Actions inputActions;
    private bool isLookingAtInteractable = false;
    private IInteractable currentInteractable;

    void Awake()
    {
        inputActions = new InputSystem_Actions();

        inputActions.Player.Interact.performed += ctx => TryInteract();
    }

    /// <summary>
    /// Only the Player action map is enabled here.
    /// </summary>
    void OnEnable() => inputActions.Player.Enable();
    void OnDisable() => inputActions.Player.Disable();

    void Update()
    {
        CheckForInteractable();
    }

    void CheckForInteractable()
    {
        if (Physics.Raycast(playerCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)), out RaycastHit hit, interactionDistance, interactionLayer))
        {
            // GetComponent looks only on the hit collider's own object; a hit without the
            // interface falls through and clears the target.
            currentInteractable = hit.collider.GetComponent<IInteractable>();

            if (currentInteractable != null)
            {
                UpdateCrosshair(true);
                return;
            }
        }

        currentInteractable = null;
        UpdateCrosshair(false);
    }

    void UpdateCrosshair(bool canInteract)
    {
        // Without an image, both the state flag and the crosshair look stay unchanged.
        if (crosshairImage == null) return;

        isLookingAtInteractable = canInteract;
        crosshairImage.color = canInteract ? interactColor : normalColor;
        crosshairImage.transform.localScale = canInteract ? targetScale : Vector3.one;
    }

    void TryInteract()
    {
        currentInteractable?.OnInteract();
    }

    void OnDrawGizmosSelected()
    {
        if (playerCamera == null) return;
        Gizmos.color = Color.yellow;
        // Draws the camera's forward axis out to interactionDistance, which is the direction of
        // the screen-center ray for a normal perspective camera.
        Gizmos.DrawLine(playerCamera.transform.position, playerCamera.transform.position +
                        (playerCamera.transform.forward * interactionDistance));
    }
}
