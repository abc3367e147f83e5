/*
 * Moves a rigidbody character on the X/Z plane from the generated input actions, flips its sprite,
 * sets animator bools and loops footstep audio. The input callbacks only store _moveInput and
 * _isSprinting. FixedUpdate turns them into velocity, and Update reads them for visuals and sound.
 * When canMove is false, Update clears input and horizontal velocity, and FixedUpdate skips
 * movement.
 */
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Awake falls back to this required Rigidbody when rb is left unassigned in the Inspector.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class Player2D : MonoBehaviour
{
    [Header("Components")]
    public Rigidbody rb;
    public GameObject characterSprite;
    public Animator animator;
    public AudioSource walkAudio;

    [Header("Movement Settings")]
    public float walkSpeed = 5f;
    public float sprintSpeed = 8f;

    public bool canMove = true;
    private Vector2 _moveInput;
    private bool _isSprinting;
    private InputSystem_Actions _inputActions;
    /// <summary>
    /// Starts true, so the sprite's authored scale is taken as facing right.
    /// </summary>
    private bool _faceRight = true;
    /// <summary>
    /// ApplyMovement calls this every physics step, so a SpriteMovement must exist in the children.
    /// </summary>
    private SpriteMovement spriteMovement;

    private void Awake()
    {
        spriteMovement = GetComponentInChildren<SpriteMovement>();
        if (rb == null) rb = GetComponent<Rigidbody>();
        // Stops collisions from tipping the body over.
        rb.freezeRotation = true;
        
        InitializeInput();
    }

    /// <summary>
    /// Awake runs before OnEnable, so _inputActions already exists here.
    /// </summary>
    private void OnEnable() => _inputActions.Enable();
    private void OnDisable() => _inputActions.Disable();

    private void Update()
    {
        if (!canMove) 
        {
            HandleDisabledState();
            return;
        }

        HandleFlip();
        HandleAnimations();
        HandleAudio();
    }

    private void FixedUpdate()
    {
        if (!canMove) return;
        ApplyMovement();
    }

    private void InitializeInput()
    {
        _inputActions = new InputSystem_Actions();

        _inputActions.Player.Move.performed += ctx => _moveInput = ctx.ReadValue<Vector2>();
        // Resetting on cancel makes releasing the stick or keys stop the character.
        _inputActions.Player.Move.canceled += _ => _moveInput = Vector2.zero;
        _inputActions.Player.Sprint.performed += _ => _isSprinting = true;
        _inputActions.Player.Sprint.canceled += _ => _isSprinting = false;
    }

    private void ApplyMovement()
    {
        float targetSpeed = _isSprinting ? sprintSpeed : walkSpeed;

        // Vertical velocity is kept so gravity still acts, and input Y maps to world Z. For
        // example, input (1, 0.5) while sprinting at 8 gives (8, vy, 4).
        Vector3 movement = new Vector3(_moveInput.x * targetSpeed, rb.linearVelocity.y, 
                            _moveInput.y * targetSpeed);
        
        rb.linearVelocity = movement;
        spriteMovement.SetDirection(rb.linearVelocity);
    }

    private void HandleFlip()
    {
        // Flips only when the sign of x opposes the facing, so zero x keeps the last facing.
        if ((!_faceRight && _moveInput.x > 0) || (_faceRight && _moveInput.x < 0))
        {
            _faceRight = !_faceRight;
            Vector3 localScale = characterSprite.transform.localScale;
            localScale.x *= -1f;
            characterSprite.transform.localScale = localScale;
        }
    }

    private void HandleAnimations()
    {
        if (animator == null) return;
        // A squared threshold of 0.01 means input shorter than 0.1 counts as standing still.
        bool isMoving = _moveInput.sqrMagnitude > 0.01f;
        animator.SetBool("IsWalking", isMoving);
        animator.SetBool("IsSprinting", isMoving && _isSprinting);
    }

    private void HandleAudio()
    {
        if (walkAudio == null) return;

        if (_moveInput.sqrMagnitude > 0.01f)
        {
            if (!walkAudio.isPlaying) walkAudio.Play();
            // Sprinting raises footstep pitch to 1.3 so the steps sound faster.
            walkAudio.pitch = _isSprinting ? 1.3f : 1.0f;
        }
        else
        {
            StopWalkSound();
        }
    }

    private void StopWalkSound()
    {
        if (walkAudio != null && walkAudio.isPlaying) walkAudio.Stop();
    }

    private void HandleDisabledState()
    {
        _moveInput = Vector2.zero;
        // Keeps the vertical velocity so a character in mid-air still falls.
        rb.linearVelocity = new Vector3(0, rb.linearVelocity.y, 0);
        // Runs after input is cleared, so both animator bools go false.
        HandleAnimations();
        StopWalkSound();
    }
}
