/*
 * Handles picking up an item of the Maschera or Ventaglio type. It registers the item with the
 * scene's FakeInventory. When the matching offset transform is set, it animates the object onto
 * that transform and hands it to the Mask1 or Ventaglio component above that offset. Items without
 * that offset are destroyed. Once the object is parented, its renderers are hidden after a short
 * delay.
 */
using DG.Tweening;
using UnityEngine;

public class PickupItem : MonoBehaviour, IInteractable
{
    public enum ItemType { Maschera, Ventaglio }
    public ItemType tipoOggetto;
    public string nomeDaVisualizzare;

    [Header("Riferimenti per Equip")]
    public Transform maskOffset;
    public Transform fanOffset;

    public void OnInteract()
    {
        FakeInventory inv = Object.FindAnyObjectByType<FakeInventory>();

        // With no FakeInventory in the scene, nothing is unlocked and the object stays.
        if (inv == null) return;

        inv.UnlockItem(nomeDaVisualizzare, tipoOggetto);

        if (tipoOggetto == ItemType.Maschera && maskOffset != null)
        {
            EquipToPlayer(maskOffset, true);
        }

        else if (tipoOggetto == ItemType.Ventaglio && fanOffset != null)
        {
            EquipToPlayer(fanOffset, false);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void EquipToPlayer(Transform targetParent, bool isMask)
    {
        // Collider and physics are turned off first, so raycasts and forces cannot act on the
        // object while DOTween moves it.
        if (TryGetComponent<Collider>(out Collider col)) col.enabled = false;

        if (TryGetComponent<Rigidbody>(out Rigidbody rb))
        {
            rb.isKinematic = true;
            rb.linearVelocity = Vector3.zero;
        }

        Sequence s = DOTween.Sequence();

        // Jump, spin and scale run together through Join, each lasting 0.6 s. FastBeyond360 makes
        // the 360 degree target a full turn instead of no rotation.
        s.Join(transform.DOJump(targetParent.position, 1.5f, 1, 0.6f).SetEase(Ease.OutBack));

        float finalRotationY = 0f;
        s.Join(transform.DORotate(new Vector3(0, 360 + finalRotationY, 0), 0.6f, RotateMode.FastBeyond360));

        s.Join(transform.DOScale(targetParent.localScale, 0.6f));

        s.OnComplete(() => {
            transform.SetParent(targetParent);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.Euler(0, finalRotationY, 0);

            if (TryGetComponent<Rigidbody>(out Rigidbody rb)) Destroy(rb);

            if (isMask)
            {
                Mask1 maskScript = targetParent.GetComponentInParent<Mask1>();
                if (maskScript != null)
                {
                    maskScript.mask3DModel = this.gameObject;
                }
            }
            else
            {
                Ventaglio fanScript = targetParent.GetComponentInParent<Ventaglio>();
                if (fanScript != null)
                {
                    fanScript.fanModel = this.gameObject;
                }
            }

            // SetTarget ties the delayed hide to targetParent, so killing tweens by that target
            // also cancels it.
            DOVirtual.DelayedCall(0.4f, () => ToggleRenderers(false))
                     .SetTarget(targetParent);
        });
    }

    void ToggleRenderers(bool state)
    {
        // Unity's overloaded null check is true once the object is destroyed, which guards the
        // delayed call.
        if (this == null) return;

        if (TryGetComponent<Renderer>(out Renderer r)) r.enabled = state;

        foreach (Renderer childR in GetComponentsInChildren<Renderer>())
        {
            childR.enabled = state;
        }
    }
}
