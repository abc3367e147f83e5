/*
 * Turns on pickup abilities: Awake disables the Mask1 and Ventaglio components and hides the
 * notification, then UnlockItem records the item on GameManager, enables the matching component
 * and shows a fading message.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class FakeInventory : MonoBehaviour
{
    public Mask1 maskScript;
    public Ventaglio fanScript;

    public TextMeshProUGUI notificationText;

    private void Awake()
    {
        // Nasconde i componenti all'avvio
        if (maskScript != null) maskScript.enabled = false;
        if (fanScript != null) fanScript.enabled = false;

        // Nasconde il testo
        if (notificationText != null) notificationText.alpha = 0f;
    }

    public void UnlockItem(string itemName, PickupItem.ItemType type)
    {
        // Without a GameManager nothing happens, not even the notification.
        if (GameManager.inst == null) return; // Sicurezza

        // Salviamo nel Manager
        if (type == PickupItem.ItemType.Maschera)
        {
            GameManager.inst.hasMask = true;
            if (maskScript != null) maskScript.enabled = true;
        }
        else if (type == PickupItem.ItemType.Ventaglio)
        {
            GameManager.inst.hasFan = true;
            if (fanScript != null) fanScript.enabled = true;
        }

        // Mostra il messaggio
        ShowNotification("Hai ottenuto: " + itemName);
    }

    private void ShowNotification(string message)
    {
        if (notificationText == null) return;

        notificationText.text = message;

        // Killing running fades restarts the cycle for a new message: 0.5s fade in, 2s hold, 0.5s
        // fade out.
        notificationText.DOKill();

        notificationText.DOFade(1f, 0.5f)
            .OnComplete(() => {
                notificationText.DOFade(0f, 0.5f).SetDelay(2f);
            });
    }
}
