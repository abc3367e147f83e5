/*
 * Lets the player carry a physics object while Interact is held. A press casts a ray through the
 * screen center and takes the hit body, and release drops it. While the body is carried,
 * FixedUpdate pulls it toward holdPosition and turns it toward that transform's rotation. Gravity
 * is off and damping is heavy during the carry, so the body settles instead of swinging.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PhysicsGrabber : MonoBehaviour
{
    [Header("Riferimenti")]
    public Camera playerCamera;
    public Transform holdPosition;
    public LayerMask grabLayer;

    [Header("Parametri di Presa")]
    public float grabDistance = 3f;
    public float objectSpeed = 12f;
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
            // A body that becomes kinematic while held no longer responds to forces, so it is
            // released instead.
            if (grabbedRB.isKinematic)
            {
                Drop();
                return;
            }
            MoveObject();
        }
    }

    void TryGrab()
    {
        Ray screenCenter = playerCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));

        if (Physics.Raycast(screenCenter, out RaycastHit hit, grabDistance, grabLayer))
        {
            if (hit.rigidbody != null && !hit.rigidbody.isKinematic)
            {
                grabbedRB = hit.rigidbody;

                grabbedRB.useGravity = false;
                grabbedRB.linearDamping = 10f;   
                grabbedRB.angularDamping = 10f; 
                isHolding = true;

            }
        }
    }

    void Drop()
    {
        if (grabbedRB != null)
        {
            grabbedRB.useGravity = true;
            // Release restores fixed values, 1 and 0.05, rather than whatever damping the body had
            // before the grab.
            grabbedRB.linearDamping = 1f;
            grabbedRB.angularDamping = 0.05f;
            grabbedRB = null;
        }
        isHolding = false;
    }

    void MoveObject()
    {
        if (Vector3.Distance(grabbedRB.position, holdPosition.position) > 0.1f)
        {
            Vector3 direction = holdPosition.position - grabbedRB.position;
            // VelocityChange adds the offset times objectSpeed each step: 0.5 m away with speed 12
            // adds 6 m/s, which the damping of 10 then wears down. Inside 0.1 m no push is
            // applied.
            grabbedRB.AddForce(direction * objectSpeed, ForceMode.VelocityChange);
        }

        // The lerp factor is fixedDeltaTime times rotationSpeed, 0.02 × 10 = 0.2 with a 0.02 s
        // step, so each step covers a fifth of the remaining angle.
        grabbedRB.MoveRotation(Quaternion.Lerp(grabbedRB.rotation, holdPosition.rotation, Time.fixedDeltaTime * rotationSpeed));
    }
}
