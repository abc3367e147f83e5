using System.Collections;
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.InputSystem;

public class Ventaglio3D : MonoBehaviour
{
    [Header("Riferimenti")]
    public GameObject fanModel;
    public Renderer scannerRenderer; // Il cerchio nel VFX
    
    [SerializeField]
    private string shaderParameterName = "_AnimTime";

    [Header("Timing e Cooldown")]
    public float attackCooldown = 1.0f; // Quanto devi aspettare prima di poter ritentare
    private bool isReady = true;
    public float animationDuration = 0.5f;

    [Header("Parametri Spazzata")]
    public float sweepAngle = 90f;
    public float pushForce = 15f;

    // INPUT ACTION
    private InputSystem_Actions inputActions; // Classe generata dal file .inputactions
    private Material scannerMat;
    private List<Rigidbody> enemiesInRange = new List<Rigidbody>(); // Lista privata

void Awake()
    {
        // Inizializza InputActions
        inputActions = new InputSystem_Actions();
        // Colleghiamo l'Action al nostro metodo OnAttack
        // .performed scatta quando premi il tasto (o grilletto)
        inputActions.Player.Attack.performed += ctx => OnAttack();
    }
    void Start()
    {
        // Controllo se il player ha il ventaglio
        if (GameManager.inst == null || !GameManager.inst.hasFan)
        {
            this.enabled = false;
            return;
        }

        if (scannerRenderer != null)
            scannerMat = scannerRenderer.material;

        if (fanModel)
            fanModel.SetActive(false);
    }

    void OnAttack()
    {
        // No null check needed: without a GameManager, Start has disabled this component.
        if (!isReady || !GameManager.inst.CanUseFan()) return;

        StartCoroutine(AttackSequence());
    }

    IEnumerator AttackSequence()
    {
        // isReady goes false before the first yield, so a second press in the same frame is
        // refused.
        isReady = false; // Blocca nuovi attacchi durante l'esecuzione
        GameManager.inst.UseFan();

        // --- ANIMAZIONE A "SPIRALE" CON DOTWEEN ---
        if (fanModel)
        {
            fanModel.SetActive(true);
            
            // Killing running tweens first stops a previous sequence from fighting the new one
            // over scale and rotation.
            fanModel.transform.DOKill();
            fanModel.transform.localScale = Vector3.zero;
            fanModel.transform.localRotation = Quaternion.Euler(0, -sweepAngle, 0);

            // Sequenza fluida e senza scatti
            Sequence attackSeq = DOTween.Sequence();

            attackSeq.Append(fanModel.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutBack));
            // Join runs this alongside the scale-up, winding back 20 degrees past the start before
            // the sweep.
            attackSeq.Join(fanModel.transform.DOLocalRotate(new Vector3(0, -sweepAngle - 20, 0), 0.1f));

            // The sweep turns forward from the wound-back angle, read as 360 - sweepAngle - 20, to
            // sweepAngle + 360: 200 degrees with the default 90, over animationDuration.
            attackSeq.Append(fanModel.transform.DOLocalRotate(new Vector3(0, sweepAngle + 360, 0), animationDuration, RotateMode.FastBeyond360)
                .SetEase(Ease.OutCubic));

            attackSeq.Append(fanModel.transform.DOScale(Vector3.zero, 0.15f).SetEase(Ease.InBack));

            attackSeq.OnComplete(() => fanModel.SetActive(false));
        }

        // Avvia la parte fisica (Onda + Spinta)
        StartCoroutine(PlayWaveEffect());

        // --- IL COOLDOWN ---
        // Aspetta qui finché l'animazione non è pronta per un nuovo colpo
        yield return new WaitForSeconds(attackCooldown);
        
        isReady = true; // Ora il ventaglio è di nuovo pronto!
        Debug.Log("<color=cyan>Ventaglio pronto!</color>");
    }

    IEnumerator PlayWaveEffect()
    {
        float elapsed = 0f;
        // A new set is made for each wave, so overlapping waves track their hits separately.
        HashSet<Rigidbody> hitThisWave = new HashSet<Rigidbody>();
    
        // Mentre dura l'animazione...
        while (elapsed < animationDuration)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / animationDuration;
    
            if (scannerMat != null)
            {
                // Usiamo il parametro dello shader
                scannerMat.SetFloat(shaderParameterName, t);
            }

            // Applica la spinta a tutti i nemici nella lista che non hanno ancora ricevuto il colpo
            foreach (Rigidbody rb in enemiesInRange)
            {
                if (rb != null && !hitThisWave.Contains(rb))
                {
                    Vector3 forceDir = (rb.position - transform.position).normalized;
                    // Same fixed upward lift as in Ventaglio: the Y is set after normalizing.
                    forceDir.y = 0.5f;
                    rb.AddForce(forceDir * pushForce, ForceMode.Impulse);
                    hitThisWave.Add(rb);
                    Debug.Log("<color=red>SPAZZATA COLPITA: </color>" + rb.name);
                }
            }
            yield return null;
        }
    
        // Reset del parametro shader alla fine
        if (scannerMat != null)
        {
            scannerMat.SetFloat(shaderParameterName, 0f);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("enemy"))
        {
            Rigidbody rb = other.attachedRigidbody;
            if (rb != null && !enemiesInRange.Contains(rb)) 
                enemiesInRange.Add(rb);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("enemy"))
        {
            // Remove returns false when the body is not in the list, so a null or unlisted body
            // does nothing.
            enemiesInRange.Remove(other.attachedRigidbody);
        }
    }

    void OnEnable()
    {
        // Abilitiamo la mappa "Player"
        inputActions.Player.Enable();
        // A cooldown cut short by deactivation ends here, so the fan is ready again.
        isReady = true;
    }

    void OnDisable()
    {
        // Disabilitiamo la mappa quando il menu o lo script viene spento
        inputActions.Player.Disable();
    }
}
