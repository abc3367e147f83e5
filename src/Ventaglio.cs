using UnityEngine;
using UnityEngine.InputSystem;
using System;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class Ventaglio : MonoBehaviour
{
    [Header("Riferimenti Visivi")]
    public GameObject fanModel;
    public Transform shaderCenter; // Il centro da cui partirebbe l'onda

    [Header("Effetto Visivo (Shader)")]
    public Renderer scannerRenderer;
    private Material scannerMat;

    // --- SISTEMA DI RILEVAMENTO NEMICI ---

    [SerializeField]
    private string shaderParameterName = "_AnimTime";

    [Header("Impostazioni Combattimento")]
    public float pushForce = 10f;
    public float maxRadius = 15f; // Deve corrispondere al maxRadius nello shader!
    public float animationDuration = 0.5f;
    private List<Rigidbody> enemiesInRange = new List<Rigidbody>();

    // INPUT ACTION
    private InputSystem_Actions inputActions; // Classe generata dal file .inputactions

    private HashSet<Rigidbody> enemiesHitThisWave = new HashSet<Rigidbody>();

    private void Awake()
    {
        // Inizializza InputActions
        inputActions = new InputSystem_Actions();
        // Colleghiamo l'Action al nostro metodo OnAttack
        // .performed scatta quando premi il tasto (o grilletto)
        inputActions.Player.Attack.performed += ctx => OnAttack();
    }
    void OnEnable()
    {
        // Abilitiamo la mappa "Player"
        inputActions.Player.Enable();
    }

    void OnDisable()
    {
        // Disabilitiamo la mappa quando il menu o lo script viene spento
        inputActions.Player.Disable();
    }

    void Start()
    {
        // Controllo se il player ha il ventaglio
        if (GameManager.inst != null)
        {
            // Start runs after OnEnable, so the input map is already enabled; disabling here calls
            // OnDisable and turns it off again.
            this.enabled = GameManager.inst.hasFan;
        }
        // Recupero del Material
        if (scannerRenderer == null) scannerRenderer = GetComponent<Renderer>();
        if (scannerRenderer != null)
        {
            // Renderer.material gives this object its own material instance, so setting the wave
            // parameter does not change other renderers that share it.
            scannerMat = scannerRenderer.material;
            scannerMat.SetFloat(shaderParameterName, 0f);
        }

        // Se non assegni il centro, usa il transform stesso
        if (shaderCenter == null) shaderCenter = transform;

        // Spegniamo il modello all'inizio
        if (fanModel != null) ToggleFanMesh(false);
    }

    // Metodo chiamato in automatico dal sistema di Input
    public void OnAttack()
    {
        // --- SICUREZZA RESOURCE CHECK  ---
        // Se non c'è il GameManager o il ventaglio è scarico, interrompiamo subito.
        if (GameManager.inst == null || !GameManager.inst.CanUseFan())  return;

        // --- DEBUG: Verificare quanti nemici stiamo colpendo realmente ---
        Debug.Log("<color=yellow>Ventaglio: Attacco eseguito! Nemici attualmente nel trigger: </color>" + enemiesInRange.Count);

        // Se siamo qui, c'è carica. Spendiamola!
        GameManager.inst.UseFan();
            
        if (fanModel != null)
        {
            fanModel.SetActive(true);
            ToggleFanMesh(true);
            // Kills the last attack's grow, punch and pending shrink, so it cannot hide this one.
            fanModel.transform.DOKill();
            fanModel.transform.localScale = Vector3.zero; // Partiamo da invisibile
            
            // 1. Animazione di crescita (Scale Up) con "Back" ease per un effetto elastico
            fanModel.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
            
            // 2. Feedback aggiuntivo: Punch Rotation
            fanModel.transform.DOPunchRotation(new Vector3(0, 90, 0), 0.4f, 10, 1f);
            
            // The shrink starts animationDuration seconds after the grow begins, so the model
            // stays visible for about as long as the wave.
            DOVirtual.DelayedCall(animationDuration, () => 
            {
                fanModel.transform.DOScale(Vector3.zero, 0.2f).OnComplete(() => 
                { 
                    fanModel.SetActive(false);
                });
            }).SetTarget(fanModel.transform);
        }

        // Restarting from zero on each attack lets a new wave replace one already running, and hit
        // tracking starts over.
        StopAllCoroutines();
        StartCoroutine(PlayWaveEffect());
    }


        IEnumerator PlayWaveEffect()
        {
            float elapsed = 0f;
            // Each rigidbody is pushed at most once per wave, even though it stays inside the
            // front for many frames.
            enemiesHitThisWave.Clear();

            // Facciamo espandere l'onda progressivamente nel tempo
            while (elapsed < animationDuration)
            {
                elapsed += Time.deltaTime;
                float t = elapsed / animationDuration;

                if (scannerMat != null)
                {
                    scannerMat.SetFloat(shaderParameterName, t);
                }

                // Calcoliamo il raggio attuale dell'onda matematicamente
                float currentFrontRadius = t * maxRadius;

                // Controlliamo i nemici nel trigger
                for (int i = enemiesInRange.Count - 1; i >= 0; i--)
                {
                    Rigidbody rb = enemiesInRange[i];
                    
                    if (rb == null) 
                    {
                        enemiesInRange.RemoveAt(i);
                        continue;
                    }

                    // Calcolo distanza piatta (ignora quanto sono alti o bassi in Y)
                    Vector3 flatCenterPos = shaderCenter.position;
                    Vector3 flatEnemyPos = rb.position;

                    // Zeroing Y measures distance on the ground plane, matching a flat ring.
                    flatCenterPos.y = 0;
                    flatEnemyPos.y = 0;

                    float dist = Vector3.Distance(flatCenterPos, flatEnemyPos);

                    // Se l'onda ha superato la distanza del nemico E non l'abbiamo ancora colpito in questa chiamata...
                    if (dist <= currentFrontRadius)
                    {
                        if (!enemiesHitThisWave.Contains(rb))
                        {
                            // --- DEBUG: Conferma dell'impatto sul nemico ---
                            Debug.Log("<color=red>Ventaglio: NEMICO COLPITO -> </color>" + rb.gameObject.name);

                            ApplyKnockback(rb);
                            enemiesHitThisWave.Add(rb);
                        }
                    }
                }


                yield return null;
            }

            if (scannerMat != null)
            {
                // The shader parameter goes back to 0 so the ring is hidden between attacks.
                scannerMat.SetFloat(shaderParameterName, 0f);
            }
        }

        void ToggleFanMesh(bool state)
        {
            if (fanModel == null) return;
    
            // Trova il componente Renderer (che renderizza la mesh)
            // e disattiva o attiva il componente stesso (spegne/accende la mesh visiva)
            Renderer[] r = fanModel.GetComponentsInChildren<Renderer>();
            foreach (var ren in r)
            {
                ren.enabled = state;
            }
        }
   
    void ApplyKnockback(Rigidbody rb)
    {
        Vector3 forceDir = (rb.position - shaderCenter.position).normalized;
        // Setting Y after normalizing adds a fixed upward lift, so the push has length above 1 and
        // its angle does not depend on height.
        forceDir.y = 0.5f;
        rb.AddForce(forceDir * pushForce, ForceMode.Impulse);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("enemy"))
        {
            Rigidbody rb = other.attachedRigidbody;
            // The Contains check keeps a body with several colliders from being listed more than
            // once.
            if (rb != null && !enemiesInRange.Contains(rb))
            {
                enemiesInRange.Add(rb);
                // --- DEBUG: Popup ingresso zona ---
                Debug.Log("<color=green>Ventaglio: Nemico entrato nel range: </color>" + other.gameObject.name);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("enemy"))
        {
            Rigidbody rb = other.attachedRigidbody;
            if (rb != null && enemiesInRange.Contains(rb))
            {
                enemiesInRange.Remove(rb);
                // --- DEBUG: Popup uscita zona ---
                Debug.Log("<color=white>Ventaglio: Nemico uscito dal range: </color>" + other.gameObject.name);
            }
        }
    }
}
