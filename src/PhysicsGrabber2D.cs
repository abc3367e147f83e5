/*
 * Side-view grabber that still uses 3D physics. An Interact press sweeps a sphere toward the side
 * the character sprite faces and takes the first non-kinematic Rigidbody found; release turns
 * gravity back on. While a body is held, FixedUpdate overwrites its velocity each step so it
 * chases holdPosition. Every hit and outcome of the search is written to the console.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PhysicsGrabber2D : MonoBehaviour
{
    [Header("Riferimenti")]
    public Transform characterSprite;
    public Transform holdPosition;
    public LayerMask grabLayer;

    [Header("Parametri di Presa")]
    public float grabRadius = 1f;    
    public float objectSpeed = 20f;  
    public float rotationSpeed = 10f;

    private Rigidbody grabbedRB;
    private InputSystem_Actions inputActions;
    private bool isHolding = false;

    void Awake()
    {
        inputActions = new InputSystem_Actions();

        inputActions.Player.Interact.performed += ctx => TryGrab();

        inputActions.Player.Interact.canceled += ctx => Drop();
    }

    void OnEnable() => inputActions.Enable();
    void OnDisable() => inputActions.Disable();

    void FixedUpdate()
    {
        if (isHolding && grabbedRB != null)
        {
            MoveObject();
        }
    }

    void TryGrab()
    {
        // Facing comes from the sign of the sprite's X scale; zero counts as left.
        float facingDir = characterSprite.localScale.x > 0 ? 1 : -1;

        Vector3 gripCenter = transform.position + Vector3.up * 1f;
        Vector3 rayDirection = Vector3.right * facingDir;

        Debug.Log($"<color=cyan>[GRAB]</color> Tentativo di presa in direzione: {rayDirection}");

        // A sphere of radius grabRadius starts one unit above the pivot and sweeps 0.5 units
        // toward the facing side; OnDrawGizmos draws it at the end of that sweep.
        RaycastHit[] hits = Physics.SphereCastAll(gripCenter, grabRadius, rayDirection, 0.5f, grabLayer);

        if (hits.Length == 0)
        {
            Debug.LogWarning("<color=yellow>[GRAB]</color> Nessun oggetto trovato nel Layer specificato.");
        }

        // Hits are checked in array order. Kinematic bodies and colliders without a Rigidbody are
        // skipped, and the first movable body ends the search.
        foreach (var hit in hits)
        {
            Debug.Log($"<color=white>[GRAB]</color> Colpito: {hit.collider.gameObject.name}");

            if (hit.rigidbody != null)
            {
                if (hit.rigidbody.isKinematic)
                {
                    Debug.LogError($"<color=red>[GRAB]</color> L'oggetto {hit.collider.gameObject.name} è KINEMATIC. Non posso muoverlo!");
                }
                else
                {
                    grabbedRB = hit.rigidbody;
                    grabbedRB.useGravity = false;
                    grabbedRB.linearDamping = 10f;
                    isHolding = true;
                    Debug.Log($"<color=green>[GRAB]</color> Oggetto AFFERRATO: {grabbedRB.gameObject.name}");
                    return;
                }
            }
            else
            {
                Debug.Log("<color=orange>[GRAB]</color> L'oggetto colpito non ha un Rigidbody 3D.");
            }
        }
    }

    void Drop()
    {
        if (grabbedRB != null)
        {
            Debug.Log($"<color=magenta>[GRAB]</color> Oggetto RILASCIATO: {grabbedRB.gameObject.name}");
            grabbedRB.useGravity = true;
            grabbedRB.linearDamping = 1f;
            grabbedRB = null;
        }
        isHolding = false;
    }

    void MoveObject()
    {
        Vector3 direction = holdPosition.position - grabbedRB.position;
        // Velocity is set outright, not added: 0.25 m from the hold point at speed 20 gives 5 m/s,
        // and the speed shrinks as the gap closes.
        grabbedRB.linearVelocity = direction * objectSpeed;

    }

    void OnDrawGizmos()
    {
        if (characterSprite == null) return;
        float facingDir = characterSprite.localScale.x > 0 ? 1 : -1;
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position + Vector3.up * 1f + Vector3.right * facingDir * 0.5f, grabRadius);
    }
}
