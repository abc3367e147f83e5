using UnityEngine;
using UnityEngine.SceneManagement;

public class PortalController : MonoBehaviour
{
    public GameObject portal;
    
    /// <summary>
    /// Any collider tagged Player loads LVL2 by name, so that scene must be in the build list.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        // Check if the thing that entered has the "Player" tag
        if (other.CompareTag("Player"))
        {
            SceneManager.LoadScene("LVL2");
        }
    }
}
