/*
 * Takes one health from GameManager and redraws hearts when a Player-tagged collider enters this
 * trigger.
 */
using UnityEngine;


public class Damage : MonoBehaviour

{

    private void OnTriggerEnter(Collider other)
    {
        
        if (other.CompareTag("Player"))
        {
            GameManager.inst.currentHealth -= 1;
            GameManager.inst.UpdateHealthUI();
        }
    }
}
