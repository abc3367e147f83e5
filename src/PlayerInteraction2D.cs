/*
 * On each Interact press, checks a sphere in front of the character for colliders on
 * interactionLayer. It calls OnInteract on the first one carrying IInteractable, so at most one
 * object is used per press, and each step is logged.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerInteraction2D : MonoBehaviour
{
    public float interactRange = 1.5f;
    public LayerMask interactionLayer;
    public Transform characterSprite;

    private InputSystem_Actions inputActions;

    void Awake()
    {
        inputActions = new InputSystem_Actions();
        inputActions.Player.Interact.performed += ctx => TryInteract();
    }

    void OnEnable() => inputActions.Player.Enable();
    void OnDisable() => inputActions.Player.Disable();

    void TryInteract()
    {
        // The sign of the sprite's X scale gives the facing side; zero counts as left.
        float facingDir = characterSprite.localScale.x > 0 ? 1 : -1;

        // The center sits one unit up and 0.8 units toward the facing side, the same point the
        // selected-object gizmo draws.
        Vector3 center = transform.position + Vector3.up * 1f + Vector3.right * facingDir * 0.8f;

        Debug.Log("<color=blue>[INTERACT]</color> Cerco pulsanti...");

        Collider[] hits = Physics.OverlapSphere(center, interactRange, interactionLayer);

        if (hits.Length == 0)
        {
            Debug.LogWarning("<color=yellow>[INTERACT]</color> Nessun collider trovato nell'area.");
        }

        // Colliders are tried in array order and the loop ends at the first match; colliders
        // without the interface are only logged.
        foreach (var hit in hits)
        {
            IInteractable interactable = hit.GetComponent<IInteractable>();

            if (interactable != null)
            {
                Debug.Log($"<color=green>[INTERACT]</color> Interazione con: {hit.gameObject.name}");
                interactable.OnInteract();
                return;
            }
            else
            {
                Debug.Log($"<color=white>[INTERACT]</color> Trovato {hit.gameObject.name} ma non ha lo script IInteractable.");
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        if (characterSprite == null) return;
        float facingDir = characterSprite.localScale.x > 0 ? 1 : -1;
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position + Vector3.up * 1f + Vector3.right * facingDir * 0.8f, interactRange);
    }
}
