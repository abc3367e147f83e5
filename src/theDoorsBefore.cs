/*
 * Closes a set of doors once, the first time an object tagged Player enters this trigger, by
 * setting the isClosed animator bool.
 */
using UnityEngine;

public class theDoorsBefore : MonoBehaviour
{
    [Header("Assegna qui tutti i componenti Animator delle porte")]
    public Animator[] doorAnimators;

    private bool hasTriggered = false;

    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("Oggetto entrato nel trigger: " + other.gameObject.name);

        if (other.CompareTag("Player") && !hasTriggered)
        {
            // Controlliamo se l'array contiene almeno una porta
            if (doorAnimators != null && doorAnimators.Length > 0)
            {
                // Latched only when the array has entries, so with an empty array every later
                // Player entry logs the warning again.
                hasTriggered = true;

                // Scorriamo ogni animator assegnato nell'array e lo chiudiamo
                foreach (Animator anim in doorAnimators)
                {
                    // Null slots in the array are skipped, and the remaining doors still close.
                    if (anim != null)
                    {
                        anim.SetBool("isClosed", true);
                    }
                }

                Debug.Log("<color=cyan>Tutte le porte dell'array sono in chiusura!</color>");
            }
            else
            {
                Debug.LogWarning("L'array doorAnimators è vuoto! Trascina le porte nell'Inspector.");
            }
        }
    }
}
