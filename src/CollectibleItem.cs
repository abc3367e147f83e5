/*
 * Logs the item's name and destroys its GameObject when Interact is called.
 */
using UnityEngine;

public class CollectibleItem : MonoBehaviour
{
    public string itemName;
    public void Interact()
    {
        Debug.Log("Collected: " + itemName);
        Destroy(gameObject);
    }
}
