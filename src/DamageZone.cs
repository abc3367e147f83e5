/*
 * Takes one health point from the shared GameManager and refreshes its health display when a
 * Player-tagged collider enters. It then disables the assigned damageZone collider for two seconds
 * and re-enables it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageZone : MonoBehaviour
{
    public GameManager GameManager;
    public Collider damageZone;
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            StartCoroutine(Danni());
        }
    }
    public IEnumerator Danni()
    {
        GameManager.inst.currentHealth--;
        GameManager.inst.UpdateHealthUI();
        damageZone.enabled = false;
        Debug.Log(damageZone.enabled);
        // A realtime wait keeps counting even when Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(2);
        damageZone.enabled = true;
        Debug.Log(damageZone.enabled);
    }
}
