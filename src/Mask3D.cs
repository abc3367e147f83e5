/*
 * Switches a spirit-vision mode on and off from the Mask input action, and drains or refills
 * stamina on GameManager.inst every frame. Objects revealed by the mask come from two places: the
 * objectsToSee array and every object that carries spiritualTag when the scene starts. Those
 * objects are collected in Start and then hidden. SetMask is the single switch point. It kills the
 * tweens of the previous switch, grows or shrinks the mask model, fades the vignette on
 * maskVolume, and shows or hides every revealed object together with a neon outline child. When
 * GameManager.inst is missing or reports no mask, the component hides the model and disables
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using DG.Tweening;
using UnityEngine.InputSystem;

public class Mask3D : MonoBehaviour
{
    [Header("Riferimenti Modello")]
    public GameObject mask3DModel; 
    [Header("Visione Spirituale")]
    public string spiritualTag = "object"; 
    public Volume maskVolume;
    public Material neonOutlineMaterial;
    public GameObject[] objectsToSee; 

    public float meshDisplayTime = 1.0f; 

    private Vignette vignette;
    /// <summary>
    /// Filled once in Start; objects tagged later are not included.
    /// </summary>
    private List<GameObject> taggedObjects = new List<GameObject>();
    public bool maskOn;

    private InputSystem_Actions inputActions;
    /// <summary>
    /// Captured in Awake, before any tween moves the model, so each show can restore this starting
    /// position.
    /// </summary>
    private Vector3 originalLocalPos;
    /// <summary>
    /// Kept as a reference so the next SetMask can kill the pending mesh-hide timer directly.
    /// </summary>
    private Tween meshTimerTween;

    private void Awake()
    {
        inputActions = new InputSystem_Actions();
        // The lambda throws the callback context away, because OnMaskPressed needs only the
        // current state.
        inputActions.Player.Mask.performed += ctx => OnMaskPressed();

        if (mask3DModel != null) originalLocalPos = mask3DModel.transform.localPosition;
        if (maskVolume != null && maskVolume.profile.TryGet(out Vignette vig))
        {
            vignette = vig;
        }
    }

    private void Start()
    {
        if (maskVolume) maskVolume.gameObject.SetActive(false);
        
        // This must run before SetInitialState, because FindGameObjectsWithTag returns only active
        // objects, so hiding them first would leave the list empty.
        FindTaggedObjects();
        SetInitialState();

        // Start runs before the first Update, so disabling here keeps Update from reading
        // GameManager.inst when it does not exist.
        if (GameManager.inst == null || !GameManager.inst.hasMask)
        {
            if (mask3DModel) mask3DModel.SetActive(false);
            this.enabled = false; 
            return;
        }

        if (mask3DModel)
        {
            ToggleMesh(false);
            mask3DModel.SetActive(false);
        }
    }

    private void Update()
    {
        if (maskOn)
        {
            // When the drain call returns false, the mask switches off; the drained amount is the
            // per-second rate times the frame time.
            bool staminaIsOk = GameManager.inst.DrainMaskStamina(GameManager.inst.staminaDrainPerSecond * Time.deltaTime);
            if (!staminaIsOk) SetMask(false);
        }
        else
        {
            GameManager.inst.RegenMaskStamina(GameManager.inst.staminaRegenPerSecond * Time.deltaTime);
        }
    }

    private void FindTaggedObjects()
    {
        taggedObjects.Clear();
        GameObject[] objects = GameObject.FindGameObjectsWithTag(spiritualTag);
        taggedObjects.AddRange(objects);
    }

    private void SetInitialState()
    {
        foreach (var o in objectsToSee) if (o) o.SetActive(false);
            
        foreach (var o in taggedObjects) if (o) o.SetActive(false);
    }

    private void OnMaskPressed()
    {
        // Stamina is checked only for putting the mask on; taking it off always succeeds.
        if (!maskOn && GameManager.inst.HasMaskStamina())
            SetMask(true);
        else if (maskOn)
            SetMask(false);
    }

    public void SetMask(bool val)
    {
        maskOn = val;
        // Killing without completing stops a running shrink before its OnComplete can deactivate a
        // model that is being shown again.
        if (mask3DModel) mask3DModel.transform.DOKill(false);
        if (meshTimerTween != null) meshTimerTween.Kill();
        // Stops the other vignette fade, so a late fade-out cannot hide the volume of a worn mask.
        if (maskVolume) maskVolume.DOKill();

        if (maskOn)
        {
            if (mask3DModel)
            {
                mask3DModel.SetActive(true);
                // Renderers are re-enabled because an earlier display timer may have turned them
                // off.
                ToggleMesh(true);
                mask3DModel.transform.localPosition = originalLocalPos;
                mask3DModel.transform.localScale = Vector3.zero;
                
                mask3DModel.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack).SetUpdate(true);

                // After meshDisplayTime the model stays active with its renderers hidden; the
                // maskOn check is a second guard beside the Kill above.
                meshTimerTween = DOVirtual.DelayedCall(meshDisplayTime, () => {
                        if (maskOn) ToggleMesh(false);
                    }).SetUpdate(true);
            }
            if (maskVolume)
            {
                maskVolume.gameObject.SetActive(true);
                // Tagging the tween with maskVolume as its target lets the DOKill above cancel it
                // on the next switch.
                DOTween.To(() => vignette.intensity.value, x => vignette.intensity.value = x, 0.45f, 0.4f).SetUpdate(true).SetTarget(maskVolume);
            }
        }
        else
        {
            if (mask3DModel)
                mask3DModel.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack).SetUpdate(true)
                    .OnComplete(() => mask3DModel.SetActive(false));
                    
            if (maskVolume)
                DOTween.To(() => vignette.intensity.value, x => vignette.intensity.value = x, 0f, 0.3f).SetUpdate(true).SetTarget(maskVolume)
                    .OnComplete(() => maskVolume.gameObject.SetActive(false));
        }

        HandleSpiritualObjects(maskOn);
    }

    private void HandleSpiritualObjects(bool show)
    {
        // An object in both lists is handled twice. On the second pass ApplyNeonOutline finds the
        // existing OutlineMesh and returns, and RemoveNeonOutline finds nothing because the first
        // pass renamed the child.
        List<GameObject> allTargets = new List<GameObject>(objectsToSee);
        allTargets.AddRange(taggedObjects);

        foreach (var o in allTargets)
        {
            if (o == null) continue;
            o.SetActive(show);
            if (show) ApplyNeonOutline(o);
            else RemoveNeonOutline(o);
        }
    }

    private void ApplyNeonOutline(GameObject obj)
    {
        // The existing OutlineMesh child is the guard that keeps repeated calls from stacking
        // outlines.
        if (neonOutlineMaterial == null || obj.transform.Find("OutlineMesh")) return;
        MeshFilter originalFilter = obj.GetComponent<MeshFilter>();
        if (originalFilter == null) return;

        GameObject outlineObj = new GameObject("OutlineMesh");
        outlineObj.transform.SetParent(obj.transform);
        outlineObj.transform.localPosition = Vector3.zero;
        outlineObj.transform.localRotation = Quaternion.identity;
        outlineObj.transform.localScale = Vector3.one;
        outlineObj.AddComponent<MeshFilter>().sharedMesh = originalFilter.sharedMesh;
        MeshRenderer outlineRend = outlineObj.AddComponent<MeshRenderer>();
        // Each outline gets its own material instance, so fades stay independent and the shared
        // asset is left unchanged.
        outlineRend.material = new Material(neonOutlineMaterial);
        // The zero-length fade sets alpha to 0 at once, then the next tween fades it in on
        // unscaled time.
        outlineRend.material.DOFade(0f, 0f);
        outlineRend.material.DOFade(1f, 0.5f).SetUpdate(true);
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
                // The fade runs on unscaled time, so the outline is still cleaned up while the
                // game is paused.
                rend.material.DOFade(0f, 0.3f).SetUpdate(true).OnComplete(() => { Destroy(rend.material); Destroy(outline.gameObject); });
            }
            else Destroy(outline.gameObject);
        }
    }

    private void ToggleMesh(bool state)
    {
        if (mask3DModel == null) return;
        
        var renderers = mask3DModel.GetComponentsInChildren<Renderer>();
        foreach (var r in renderers) r.enabled = state;
    }

    private void OnEnable() => inputActions.Player.Enable();
    private void OnDisable() => inputActions.Player.Disable();
}
