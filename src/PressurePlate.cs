/*
 * Locks a matching puzzle object onto a snap point and opens the doors that share its ID. A
 * trigger entry counts only if the Mask1 in the scene has maskOn set or no Mask1 exists, the
 * collider has targetTag, and its PuzzleObject.objectID equals plateID. Activation happens once.
 * It freezes the object's physics, drops it from the mask's objectsToSee, restores its look,
 * tweens it into place and calls AttemptOpen on matching doors.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PressurePlate : MonoBehaviour
{
    [Header("Configurazione")]
    public int plateID; 
    public string targetTag = "Object"; // Solo questo tag attiverà la piastra
    public float animationDuration = 0.5f;
    public Transform snapPoint;

    [Header("Guida Visiva (Maschera)")]
    public GameObject ghostVisual; 
    
    /// <summary>
    /// Looked up once in Awake; FindAnyObjectByType gives no order guarantee if several exist.
    /// </summary>
    private Mask1 maskScript;
    private bool isActivated = false;

    void Awake()
    {
        maskScript = FindAnyObjectByType<Mask1>();
    }

    public void ShowGhost(bool show)
    {
        // Ignored after activation, so the ghost stays hidden.
        if (isActivated) return;
        if (ghostVisual != null) ghostVisual.SetActive(show);
    }

    void OnTriggerEnter(Collider other)
    {
        // 1. Ignora se già attivata
        if (isActivated) return;

        // 2. Controllo della Maschera e dei Tag interni
        if (maskScript != null)
        {
            // With no Mask1 in the scene this check is skipped and plates work without the mask.
            if (!maskScript.maskOn) return; 
        }

        // 3. Usiamo CompareTag di Unity
        if (other.CompareTag(targetTag)) 
        {
            PuzzleObject puzzleObject = other.GetComponent<PuzzleObject>();
            // A tagged object with no PuzzleObject, or with another ID, is ignored.
            if (puzzleObject != null && puzzleObject.objectID == plateID)
            {
                ActivatePlate(other.gameObject);
            }
        }
    }

    private void ActivatePlate(GameObject obj)
    {
        // Set first so further trigger entries during the snap tween return early.
        isActivated = true;

        // Nascondi la guida fantasma
        if (ghostVisual != null) ghostVisual.SetActive(false);

        // Blocchiamo la fisica
        Rigidbody rb = obj.GetComponent<Rigidbody>();
        if (rb != null)
        {
            // Kinematic with no gravity keeps physics from fighting the snap tween.
            rb.isKinematic = true;
            rb.useGravity = false;
        }

        // Rimuoviamo l'oggetto dai veli della maschera
        if (maskScript != null && maskScript.objectsToSee != null)
        {
            // The array is copied to a list to remove the object, and it is written back only if
            // the object was present.
            List<GameObject> currentObjects = new List<GameObject>(maskScript.objectsToSee);
            if (currentObjects.Remove(obj))
            {
                maskScript.objectsToSee = currentObjects.ToArray();
            }
        }

        // Libera visivamente l'oggetto (Riappare e rimuove il contorno)
        ApplyVisualRestoration(obj);

        // Animazione di aggancio con DOTween
        obj.transform.DOMove(snapPoint.position, animationDuration).SetEase(Ease.OutQuad);
        obj.transform.DORotate(snapPoint.eulerAngles, animationDuration).SetEase(Ease.OutQuad);
        
        TriggerDoors();
    }

    private void ApplyVisualRestoration(GameObject obj)
    {
        MeshRenderer rend = obj.GetComponent<MeshRenderer>();
        if (rend != null)
        {
            // DOKill(false) stops running material tweens without jumping them to their end, then
            // the fade to full opacity starts.
            rend.material.DOKill(false);
            rend.material.DOFade(1f, 0.2f);

            Transform outline = obj.transform.Find("OutlineMesh");
            if (outline != null) Destroy(outline.gameObject);
        }

        Collider col = obj.GetComponent<Collider>();
        // Re-enables the collider in case it was turned off.
        if (col != null) col.enabled = true;
    }

    private void TriggerDoors()
    {
        foreach (Door d in Door.allDoors) 
        {
            Debug.Log("ERRRO");
            // Only doors with this doorID get called, and each door's requiredActivations decides
            // whether it opens.
            if (d.doorID == plateID) 
            {
                d.AttemptOpen(); 
            }
        }
    }
}
