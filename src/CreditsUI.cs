/*
 * Credits panel whose close action raises OnCreditsClosed for listeners and then destroys the
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class CreditsUI : MonoBehaviour
{
    public event System.Action OnCreditsClosed;

    // Funzione da assegnare alla X
    public void CloseMenu()
    {
        OnCreditsClosed?.Invoke();
        Destroy(gameObject);
    }
}
