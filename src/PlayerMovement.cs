/*
 * First-person controller on a Rigidbody. Input callbacks store move, look and sprint state, and
 * FixedUpdate turns movement into forces. LateUpdate applies smoothed yaw to the body and pitch
 * plus strafe lean to the camera, while Update moves the camera for head bob. The static canMove
 * flag, shared by every instance and settable from any code, halts all three loops at once.
 */
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(Rigidbody))]
public class PlayerMovement : MonoBehaviour
{
    [Header("Impostazioni Movimento")]
    public float walkSpeed = 4f;
    public float sprintSpeed = 7f;
    public float acceleration = 8f;
    public float groundDrag = 5f;

    [Header("Riferimenti")]
    public Camera playerCamera;
    [Header("Visuale (Look)")]
    public float sensitivity = 0.1f;
    public float smoothTime = 0.05f;

    [Header("Horror Head Bob & Lean")]
    public bool useHeadBob = true;
    public float bobFrequency = 8f;
    public float bobHorizontalAmount = 0.03f;
    public float bobVerticalAmount = 0.05f;
    public float leanAmount = 2f;

    private Rigidbody rb;
    private float xRotation = 0f;
    private Vector2 currentLookDelta = Vector2.zero;
    private Vector2 lookVelocity = Vector2.zero;
    private float bobTimer = 0f;
    private float defaultCameraY;
    private float currentLean = 0f;

    private InputSystem_Actions inputActions;
    private Vector2 moveInput;
    private Vector2 lookInput;
    private bool isSprinting;
    public static bool canMove = true;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
        // Physics may not rotate the body; yaw comes only from transform.Rotate in LookAround.
        rb.freezeRotation = true;
        rb.linearDamping = groundDrag;
        // Saved as the resting camera height that head bob oscillates around and returns to.
        defaultCameraY = playerCamera.transform.localPosition.y;

        Cursor.lockState = CursorLockMode.Locked;
        SetupInput();
    }

    void SetupInput()
    {
        inputActions = new InputSystem_Actions();

        inputActions.Player.Move.performed += ctx => moveInput = ctx.ReadValue<Vector2>();
        inputActions.Player.Move.canceled += ctx => moveInput = Vector2.zero;

        inputActions.Player.Look.performed += ctx => lookInput = ctx.ReadValue<Vector2>();
        inputActions.Player.Look.canceled += ctx => lookInput = Vector2.zero;

        inputActions.Player.Sprint.performed += ctx => isSprinting = true;
        inputActions.Player.Sprint.canceled += ctx => isSprinting = false;
    }

    void OnEnable() => inputActions.Enable();
    void OnDisable() => inputActions.Disable();

    void Update()
    {
        if (!canMove) return;

        if (useHeadBob)
        {
            HandleHeadBob();
        }
    }

    void FixedUpdate()
    {
        if (!canMove)
        {
            // Horizontal speed is zeroed while vertical speed is kept, so the player still falls
            // while frozen.
            rb.linearVelocity = new Vector3(0f, rb.linearVelocity.y, 0f);
            return;
        }

        MovePlayer();
    }
    void LateUpdate()
    {
        if (!canMove) return;
        LookAround();
    }

    public void MovePlayer()
    {
        Vector3 forward = playerCamera.transform.forward;
        Vector3 right = playerCamera.transform.right;
        // Camera axes are flattened so looking up or down does not slow walking; the ±85° pitch
        // clamp keeps the flattened forward from shrinking to zero.
        forward.y = 0;
        right.y = 0;

        // Normalizing the sum stops diagonal input from moving faster than straight input.
        Vector3 moveDir = (forward.normalized * moveInput.y + right.normalized * moveInput.x).normalized;

        float targetSpeed = isSprinting ? sprintSpeed : walkSpeed;

        if (moveInput.sqrMagnitude > 0.01f)
        {
            Vector3 targetVelocity = moveDir * targetSpeed;
            Vector3 velocityChange = targetVelocity - new Vector3(rb.linearVelocity.x, 0, rb.linearVelocity.z);

            // The force is proportional to the speed gap: from rest toward 4 m/s with acceleration
            // 8 gives 32 m/s², about 0.64 m/s in a 0.02 s step. With no input no force is added,
            // and the body's damping stops it.
            rb.AddForce(velocityChange * acceleration, ForceMode.Acceleration);
        }
    }

    void LookAround()
    {
        currentLookDelta = Vector2.SmoothDamp(currentLookDelta, lookInput * sensitivity, ref lookVelocity, smoothTime);

        transform.Rotate(Vector3.up * currentLookDelta.x);

        xRotation -= currentLookDelta.y;
        xRotation = Mathf.Clamp(xRotation, -85f, 85f);

        // Strafing right (x = 1) with leanAmount 2 targets a roll of -2°, approached at deltaTime
        // × 5 per frame.
        float targetLean = -moveInput.x * leanAmount;
        currentLean = Mathf.Lerp(currentLean, targetLean, Time.deltaTime * 5f);

        playerCamera.transform.localRotation = Quaternion.Euler(xRotation, 0f, currentLean);
    }

    void HandleHeadBob()
    {
        bool isMoving = new Vector3(rb.linearVelocity.x, 0, rb.linearVelocity.z).magnitude > 0.1f;

        if (isMoving)
        {
            float currentFrequency = isSprinting ? bobFrequency * 1.3f : bobFrequency;
            bobTimer += Time.deltaTime * currentFrequency;

            // Horizontal sway runs at half the vertical rate, so one side-to-side cycle spans two
            // vertical bobs.
            float h = Mathf.Cos(bobTimer * 0.5f) * bobHorizontalAmount;
            float v = defaultCameraY + (Mathf.Sin(bobTimer) * bobVerticalAmount);

            playerCamera.transform.localPosition = new Vector3(h, v, playerCamera.transform.localPosition.z);
        }
        else
        {
            bobTimer = 0;
            Vector3 targetPos = new Vector3(0, defaultCameraY, playerCamera.transform.localPosition.z);
            playerCamera.transform.localPosition = Vector3.Lerp(playerCamera.transform.localPosition, targetPos, Time.deltaTime * 5f);

        }
    }
}
