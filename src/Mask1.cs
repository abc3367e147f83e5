/*
 * Switches a spirit-vision mode on and off from the Mask input action, and drains or refills
 * stamina on GameManager.inst every frame. While the mask is on, the stamina drain runs each
 * frame, and the mask switches itself off when the drain reports failure. While it is off, stamina
 * regenerates instead. Every switch goes through SetMask, which animates the mask model, fades the
 * URP vignette on maskVolume, shows objectsToSee with a neon outline child, and tells each
 * PressurePlate found at Start to show or hide its ghost. The model and vignette tweens run on
 * unscaled time and are tagged by target or id, so the next switch can kill the pending callbacks
 * of the previous one.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using DG.Tweening;
using UnityEngine.InputSystem;

public class Mask1 : MonoBehaviour
{
    [Header("Riferimenti Visivi")]
    public GameObject mask3DModel;         
    public Volume maskVolume;              
    public Material neonOutlineMaterial;   
    
    [Header("Parametri Effetto")]
    public float targetIntensity = 0.45f;  
    public float meshVisibleDuration = 1.0f; 
    private Vignette vignette;

    [Header("Stato Maschera")]
    public bool maskOn; 

    [Header("Oggetti Spirituali")]
    public GameObject[] objectsToSee;
    /// <summary>
    /// Cached once in Start, so plates spawned later never get ShowGhost calls.
    /// </summary>
    private PressurePlate[] allPlates;

    private InputSystem_Actions inputActions;

    private void Awake()
    {
        inputActions = new InputSystem_Actions();
        inputActions.Player.Mask.performed += OnMaskPressed;

        // The vignette stays null when the profile has no Vignette override, and every vignette
        // fade in SetMask is then skipped.
        if (maskVolume != null && maskVolume.profile.TryGet(out Vignette vig))
        {
            vignette = vig;
        }

        if (maskVolume != null)
        {
            // The volume starts hidden and is activated only while the mask is on or fading out.
            maskVolume.gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        inputActions.Player.Enable();
        // Resets the vignette each time the component is enabled, so a re-enabled mask never
        // starts with leftover darkening.
        if (vignette != null) vignette.intensity.value = 0f;
    }

    private void OnDisable()
    {
        inputActions.Player.Disable();
    }

    private void Start()
    {
        allPlates = FindObjectsByType<PressurePlate>(FindObjectsSortMode.None);

        if (GameManager.inst != null)
        {
            // Disabling here also runs OnDisable, which turns off the input map, so Mask presses
            // and Update both stop when the player has no mask.
            this.enabled = GameManager.inst.hasMask;
        }

        maskOn = false;

        if (mask3DModel != null)
        {
            ToggleMesh(false);
        }

        foreach (var o in objectsToSee)
        {
            if (o != null) o.SetActive(false);
        }
    }

    private void Update()
    {
        if (GameManager.inst == null) return;

        if (maskOn)
        {
            // The amount is the per-second rate scaled by the frame time, for example a rate of 10
            // at 0.02 s per frame drains 0.2.
            bool staminaIsOk = GameManager.inst.DrainMaskStamina(GameManager.inst.staminaDrainPerSecond * Time.deltaTime);
            if (!staminaIsOk) SetMask(false);
        }
        else
        {
            GameManager.inst.RegenMaskStamina(GameManager.inst.staminaRegenPerSecond * Time.deltaTime);
        }
    }

    private void OnMaskPressed(InputAction.CallbackContext context)
    {
        if (GameManager.inst == null) return;

        // Stamina gates only putting the mask on; taking it off always succeeds.
        if (!maskOn && GameManager.inst.HasMaskStamina())
        {
            SetMask(true);
        }
        else if (maskOn)
        {
            SetMask(false);
        }
    }

    public void SetMask(bool value)
    {
        maskOn = value;

        HandleMaskAnimation();

        if (vignette != null && maskVolume != null)
        {
            // Stops the other vignette fade, so a late fade-out cannot hide the volume of a worn mask.
            maskVolume.DOKill();
            if (maskOn)
            {
                maskVolume.gameObject.SetActive(true);
                // SetUpdate(true) uses unscaled time, so the fade still plays while Time.timeScale
                // is 0.
                DOTween.To(() => vignette.intensity.value, x => vignette.intensity.value = x, targetIntensity, 0.4f).SetUpdate(true).SetTarget(maskVolume);
            }
            else
            {
                DOTween.To(() => vignette.intensity.value, x => vignette.intensity.value = x, 0f, 0.3f).SetUpdate(true).SetTarget(maskVolume)
                    .OnComplete(() => maskVolume.gameObject.SetActive(false));
            }
        }

        // Hidden objects get their outline removed in the same pass, so an outline never stays on
        // an object that has been switched off.
        foreach (var o in objectsToSee)
        {
            if (o == null) continue;
            o.SetActive(maskOn);
            if (maskOn) ApplyNeonOutline(o);
            else RemoveNeonOutline(o);
        }

        foreach (var plate in allPlates)
        {
            if (plate != null) plate.ShowGhost(maskOn);
        }
    }

    private void HandleMaskAnimation()
    {
        if (mask3DModel == null) return;

        // Killing without completing stops a running hide tween before its OnComplete can
        // deactivate the model that is being shown again.
        mask3DModel.transform.DOKill(false);
        
        if (maskOn)
        {
            ToggleMesh(true);
            mask3DModel.SetActive(true);
            // Starting from zero scale lets the OutBack ease grow the model in, with a slight
            // overshoot.
            mask3DModel.transform.localScale = Vector3.zero;
            mask3DModel.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack).SetUpdate(true);
            
            mask3DModel.transform.DOLocalMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack).SetUpdate(true);

            // The model stays active but its renderers are hidden after meshVisibleDuration; the
            // maskOn check keeps a timer that fires late from hiding the model after the mask was
            // turned off.
            DOVirtual.DelayedCall(meshVisibleDuration, () => {
                if (maskOn) ToggleMesh(false);
            }).SetUpdate(true).SetId("MaskDisplay");
        }
        else
        {
            // Killing the timer by its id stops it from hiding renderers during the hide
            // animation.
            DOTween.Kill("MaskDisplay");
            mask3DModel.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack).SetUpdate(true);
            mask3DModel.transform.DOLocalMove(new Vector3(0, -1f, 0), 0.3f).SetUpdate(true)
                .OnComplete(() => mask3DModel.SetActive(false));
        }
    }

    private void ToggleMesh(bool state)
    {
        if (mask3DModel == null) return;
        // GetComponentsInChildren also returns renderers on inactive children? No: with no
        // argument it skips inactive ones, so only active renderers are toggled.
        var renderers = mask3DModel.GetComponentsInChildren<Renderer>();
        foreach (var r in renderers) r.enabled = state;
        
        if (mask3DModel.TryGetComponent<Renderer>(out var rootRend)) rootRend.enabled = state;
    }

    private void ApplyNeonOutline(GameObject obj)
    {
        // A child named OutlineMesh marks an object that already has an outline, so calling this
        // twice adds only one.
        if (neonOutlineMaterial == null || obj.transform.Find("OutlineMesh")) return;
        MeshFilter originalFilter = obj.GetComponent<MeshFilter>();
        if (originalFilter == null) return;

        GameObject outlineObj = new GameObject("OutlineMesh");
        outlineObj.transform.SetParent(obj.transform);
        // The identity local transform makes the outline mesh sit exactly on the original mesh.
        outlineObj.transform.localPosition = Vector3.zero;
        outlineObj.transform.localRotation = Quaternion.identity;
        outlineObj.transform.localScale = Vector3.one;
        
        outlineObj.AddComponent<MeshFilter>().sharedMesh = originalFilter.sharedMesh;
        MeshRenderer outlineRend = outlineObj.AddComponent<MeshRenderer>();
        // Each outline gets its own material instance, so fading one does not change the shared
        // neonOutlineMaterial asset or any other outline.
        outlineRend.material = new Material(neonOutlineMaterial);
        
        // A zero-length fade sets alpha to 0 at once, and the next tween raises it to 1 over half
        // a second.
        outlineRend.material.DOFade(0f, 0f);
        outlineRend.material.DOFade(1f, 0.5f);
    }

    private void RemoveNeonOutline(GameObject obj)
    {
        Transform outline = obj.transform.Find("OutlineMesh");
        if (outline != null)
        {
            // Renamed so a new outline can be applied while this one fades out.
            outline.name = "FadingOutline";
            MeshRenderer rend = outline.GetComponent<MeshRenderer>();
            if (rend != null)
            {
                // The child and its material copy are destroyed only after fading out; with no
                // renderer the child goes at once.
                rend.material.DOFade(0f, 0.3f).OnComplete(() => { Destroy(rend.material); Destroy(outline.gameObject); });
            }
            else Destroy(outline.gameObject);
        }
    }
}
