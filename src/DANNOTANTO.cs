/*
 * Sets the shared GameManager health to zero when a Player-tagged collider enters this trigger.
 */
using UnityEngine;

public class DANNOTANTO : MonoBehaviour
{
    public GameManager gameManager;
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            GameManager.inst.currentHealth = 0;
        }
    }
}
