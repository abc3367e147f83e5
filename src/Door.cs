/*
 * Moves a door by openOffset once enough activations arrive, and can pan the main camera to a
 * viewpoint and back while easing depth-of-field focus. Each enabled door sits in the static
 * allDoors list, which plates scan by doorID before calling AttemptOpen. Awake must find a
 * DepthOfField override in globalVolume before ToggleDOF can animate anything.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class Door : MonoBehaviour
{
    [Header("Impostazioni Identità")]
    public int doorID; 
    /// <summary>
    /// Number of AttemptOpen calls needed to open: with the default 1 the first call opens, and
    /// with 2 two plates sharing this doorID must both fire.
    /// </summary>
    public int requiredActivations = 1; 
    private int currentActivations = 0;

    [Header("Opzioni Visive")]
    public Vector3 openOffset = new Vector3(0, 5, 0); 
    public float openDuration = 1.5f;
    private bool isOpen = false;

    [Header("Camera Pan (Cutscene)")]
    public bool enableCameraPan = true;
    public Transform cameraViewPoint; // Create an empty GameObject for the camera view
    public float panWaitTime = 2f;    // Time to stay focused before returning
    /// <summary>
    /// OnEnable guards against adding the same door twice, and disabling or destroying removes it,
    /// so scans only see active doors.
    /// </summary>
    public static List<Door> allDoors = new List<Door>();

    public Volume globalVolume;
    private DepthOfField dof;
    void OnEnable() { if (!allDoors.Contains(this)) allDoors.Add(this); }
    void OnDisable() => allDoors.Remove(this);
    void OnDestroy() => allDoors.Remove(this);
    /// <summary>
    /// If globalVolume is unset or its profile has no DepthOfField override, dof stays null and
    /// ToggleDOF does nothing.
    /// </summary>
    private void Awake()
    {
        // Trova l'effetto Depth of Field all'interno del Volume
        if (globalVolume != null && globalVolume.profile.TryGet(out DepthOfField depthOfField))
        {
            dof = depthOfField;
        }
    }
    public void AttemptOpen()
    {
        // The count keeps rising past the threshold; the isOpen check stops later calls from
        // starting a second move.
        currentActivations++;
        if (currentActivations >= requiredActivations && !isOpen)
        {
            Open();
        }
    }

    public void Open()
    {
        // Set before the tween starts, so AttemptOpen calls during the motion do not queue another
        // offset.
        isOpen = true;

        // Animazione della Porta
        transform.DOMove(transform.position + openOffset, openDuration).SetEase(Ease.InOutQuad);

        // Sequenza della Camera (Punto di vista)
        if (enableCameraPan && cameraViewPoint != null)
        {
            StartCameraPan();
        }
    }
private void StartCameraPan()
{
    Camera mainCam = Camera.main;
    if (mainCam == null) return;

    // The pose is captured before any tween runs, so the return leg goes back to where the camera
    // started.
    Vector3 originalPos = mainCam.transform.position;
    Quaternion originalRot = mainCam.transform.rotation;

    // Movement stays blocked for the whole sequence until OnComplete turns it back on.
    PlayerMovement.canMove = false;

    Sequence cameraSequence = DOTween.Sequence();

    cameraSequence.AppendCallback(() => ToggleDOF(true));

    cameraSequence.Append(mainCam.transform.DOMove(cameraViewPoint.position, 1.2f)
        .SetEase(Ease.InOutSine));
    // Join runs the rotation alongside the move, so with the defaults the timeline is 1.2 s in, 2
    // s hold, 1.0 s back, or 4.2 s in total.
    cameraSequence.Join(mainCam.transform.DORotateQuaternion(cameraViewPoint.rotation, 1.2f)
        .SetEase(Ease.InOutSine));

    cameraSequence.AppendInterval(panWaitTime);

    cameraSequence.Append(mainCam.transform.DOMove(originalPos, 1.0f)
        .SetEase(Ease.InOutSine));
    cameraSequence.Join(mainCam.transform.DORotateQuaternion(originalRot, 1.0f)
        .SetEase(Ease.InOutSine));

    // This tween changes nothing; it is joined to the start of the return leg so that its OnStart
    // switches focus back as the camera leaves.
    cameraSequence.Join(DOTween.To(() => 0f, x => { }, 0f, 0.5f)
        .OnStart(() => ToggleDOF(false)));

    cameraSequence.OnComplete(() => 
    {
        PlayerMovement.canMove = true;
    });
}

// Funzione ausiliaria per gestire il Depth of Field
private void ToggleDOF(bool active)
{
    if (dof != null)
    {
        // Animiamo il campo 'focusDistance' del DOF
        float targetFocus = active ? 3f : 10f; 
        
        // Focus eases to 3 when panning in and 10 when returning, over 1 s. It runs outside the
        // camera sequence, so it overlaps the camera motion.
        DOTween.To(() => dof.focusDistance.value, x => dof.focusDistance.value = x, targetFocus, 1f);
    }
}
}
