/*
 * Dial-combination puzzle: ComboButton presses call CheckCombination, which records each value and
 * unlocks once every dial has been pressed and the inputs equal solution. Unlocking opens every
 * Door with a matching doorID and rotates chiusura, either at once or midway through a camera pan
 * that freezes player movement. While unsolved, Update calls ManualReset after idleResetTime
 * seconds without a press, zeroing inputs and resetting all buttons. Start must run before any
 * press so currentInput exists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class CombinationLock : MonoBehaviour
{
    public int targetDoorID;
    public int[] solution;
    /// <summary>
    /// One slot per solution entry, sized in Start; the index passed to CheckCombination must fall
    /// in 0..solution.Length-1.
    /// </summary>
    private int[] currentInput;
    /// <summary>
    /// Distinct dial indices pressed since the last reset, so a dial still at its default 0 does
    /// not count toward a match.
    /// </summary>
    private HashSet<int> buttonsInteractedWith = new HashSet<int>();

    [Header("Configurazione Timer")]
    public float idleResetTime = 5f;
    private float lastInteractionTime;
    private bool isTimerActive = false;

    [Header("Audio")]
    public AudioSource audioSource;
    public AudioClip successSound;
    public AudioClip failSound;
    public AudioClip clickSound;

    [Header("Riferimenti")]
    public ComboButton[] buttons;
    public Transform chiusura;
    public Vector3 rotationStep = new Vector3(0, 40, 0);
    public float rotationDuration = 0.3f;

    [Header("Camera Pan (Cutscene)")]
    public bool enableCameraPan = true;
    public Transform cameraViewPoint;
    public float panWaitTime = 1.5f;
    public Volume globalVolume;
    private DepthOfField dof;

    private bool isUnlocked = false;

    void Start()
    {
        currentInput = new int[solution.Length];

        if (audioSource == null)
            audioSource = GetComponent<AudioSource>();

        if (globalVolume != null && globalVolume.profile.TryGet(out DepthOfField d))
            dof = d;
    }

    void Update()
    {
        // Runs only between a press and the next reset or unlock; e.g. last press at 12s with
        // idleResetTime 5 resets on the first frame after 17s.
        if (isTimerActive && !isUnlocked)
        {
            if (Time.time - lastInteractionTime > idleResetTime)
            {
                Debug.Log("<color=orange>Inattività rilevata. Reset automatico...</color>");
                ManualReset(); 
            }
        }
    }

    public void CheckCombination(int index, int newValue)
    {
        if (isUnlocked) return;

        lastInteractionTime = Time.time;
        isTimerActive = true;

        if (clickSound && audioSource)
            audioSource.PlayOneShot(clickSound);

        currentInput[index] = newValue;
        if (!buttonsInteractedWith.Contains(index))
            buttonsInteractedWith.Add(index);

        // Example: solution {3,0,7} with dials 0 and 2 set correctly still fails until dial 1 has
        // been pressed and cycled round to 0.
        bool allInteracted = buttonsInteractedWith.Count >= solution.Length;
        if (allInteracted && currentInput.SequenceEqual(solution))
        {
            Unlock();
        }
    }

    void Unlock()
    {
        // Setting isUnlocked first makes later presses return early and stops the idle reset.
        isUnlocked = true;
        isTimerActive = false;
        Debug.Log("<color=green>Combinazione Corretta!</color>");

        if (successSound && audioSource)
            audioSource.PlayOneShot(successSound);

        if (enableCameraPan && cameraViewPoint != null)
            StartCameraPan();
        else
            ExecuteVisualUnlock();

        // Doors open in the same frame the pan starts, not after it; all doors sharing
        // targetDoorID open, without a pan of their own while the lock's pan holds the camera.
        foreach (Door targetDoor in Door.allDoors) // Accedi alla lista statica
        {
            if (targetDoor.doorID == targetDoorID)
            {
                if (enableCameraPan && cameraViewPoint != null) targetDoor.enableCameraPan = false;
                targetDoor.Open();
            }
        }
    }

    private void StartCameraPan()
    {

        Camera mainCam = Camera.main;
        // Returns before touching player movement when no camera is tagged MainCamera, so the
        // player is not left frozen.
        if (mainCam == null) return;

        Vector3 originalPos = mainCam.transform.position;
        Quaternion originalRot = mainCam.transform.rotation;

        // Movement stays off until OnComplete at the end of the sequence, 2 + panWaitTime seconds
        // later (3.5s with defaults).
        PlayerMovement.canMove = false;

        Sequence panSequence = DOTween.Sequence();
        panSequence.AppendCallback(() => ToggleDOF(true));

        panSequence.Append(mainCam.transform.DOMove(cameraViewPoint.position, 1f).SetEase(Ease.InOutSine));
        panSequence.Join(mainCam.transform.DORotateQuaternion(cameraViewPoint.rotation, 1f).SetEase(Ease.InOutSine));

        panSequence.AppendCallback(() => ExecuteVisualUnlock());
        panSequence.AppendInterval(panWaitTime);

        panSequence.Append(mainCam.transform.DOMove(originalPos, 1f).SetEase(Ease.InOutSine));
        panSequence.Join(mainCam.transform.DORotateQuaternion(originalRot, 1f).SetEase(Ease.InOutSine));
        // Zero-change dummy tween joined to the return leg only so its OnStart fires
        // ToggleDOF(false) as the camera begins moving back.
        panSequence.Join(DOTween.To(() => 0f, x => { }, 0f, 0.5f).OnStart(() => ToggleDOF(false)));

        panSequence.OnComplete(() => { PlayerMovement.canMove = true; });
    }

    private void ExecuteVisualUnlock()
    {
        if (chiusura != null)
        {
            // Usa la stessa rotationDuration della combinazione
            chiusura.DOLocalRotate(chiusura.localEulerAngles + rotationStep, rotationDuration, RotateMode.FastBeyond360)
                    .SetEase(Ease.OutBack);
        }
    }

    private void ToggleDOF(bool active)
    {
        if (dof == null) return;
        // Tweens focusDistance over one second to 1.5 while the pan looks at the lock and back to
        // 10 afterwards.
        DOTween.To(() => dof.focusDistance.value, x => dof.focusDistance.value = x, active ? 1.5f : 10f, 1f);
    }

    public void ManualReset()
    {

        isTimerActive = false;
        buttonsInteractedWith.Clear();
        for (int i = 0; i < currentInput.Length; i++) currentInput[i] = 0;

        foreach (var b in buttons)
        {
            if (b != null) b.ResetButton();
        }

        if (failSound && audioSource)
            audioSource.PlayOneShot(failSound);

        transform.DOShakePosition(0.5f, 0.2f, 10, 90, false, true);
    }
}
