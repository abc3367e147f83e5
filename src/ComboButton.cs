/*
 * A single dial of the combination lock: each interaction advances currentValue in a loop from 0
 * to maxValue, turns partToRotate by rotationStep, refreshes the text or sprite, and reports the
 * new value to lockMaster.CheckCombination under buttonIndex. ResetButton, called by the lock,
 * returns the dial to 0 and flashes its display red.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class ComboButton : MonoBehaviour, IInteractable
{
    public CombinationLock lockMaster;
    public int buttonIndex;

    [Header("Configurazione")]
    public int maxValue = 9;

    [Header("Impostazioni Rotazione")]
    public Transform partToRotate;
    public Vector3 rotationStep = new Vector3(0, 0, 40);
    public float rotationDuration = 0.3f;

    [Header("Riferimenti Visivi")]
    public TextMeshProUGUI textDisplay;
    public SpriteRenderer shapeDisplay;
    public Sprite[] shapes;

    public int currentValue = 0;

    public void OnInteract()
    {
        currentValue++;
        // Wraps past the top: with maxValue 9, a press at 9 gives 0, so solution entries outside
        // 0..maxValue can never be matched.
        if (currentValue > maxValue) currentValue = 0;

        Debug.Log($"<color=white>Interazione con {gameObject.name}. Index: {buttonIndex}, Nuovo Valore: {currentValue}</color>");

        if (partToRotate != null)
        {
            partToRotate.DOLocalRotate(partToRotate.localEulerAngles + rotationStep, rotationDuration, RotateMode.FastBeyond360)
                        .SetEase(Ease.OutBack);
        }

        UpdateVisuals();

        if (lockMaster != null)
            lockMaster.CheckCombination(buttonIndex, currentValue);
        else
            Debug.LogError("IL PULSANTE " + gameObject.name + " NON HA IL LOCK MASTER ASSEGNATO!");
    }

    public void ResetButton()
    {
        currentValue = 0;
        if (partToRotate != null)
        {
            partToRotate.DOLocalRotate(Vector3.zero, 0.5f, RotateMode.Fast)
                        .SetEase(Ease.InOutQuad);
        }

        // Only one display flashes, the text when present, otherwise the sprite.
        if (textDisplay != null) FeedbackError(textDisplay);
        else if (shapeDisplay != null) FeedbackError(shapeDisplay);

        UpdateVisuals();
    }

    private void FeedbackError(Component visual)
    {
        if (visual == null) return;

        if (visual is TMP_Text tmp)
        {
            tmp.DOKill();
            // DOKill stops an earlier flash first; four 0.1s yoyo loops give red, back, red, back,
            // then the colour is forced to white.
            tmp.DOColor(Color.red, 0.1f).SetLoops(4, LoopType.Yoyo)
               .OnComplete(() => tmp.color = Color.white);
        }
        else if (visual is SpriteRenderer sprite)
        {
            sprite.DOKill();
            sprite.DOColor(Color.red, 0.1f).SetLoops(4, LoopType.Yoyo)
                  .OnComplete(() => sprite.color = Color.white);
        }
    }

    void UpdateVisuals()
    {
        if (textDisplay != null)
            textDisplay.text = currentValue.ToString();

        if (shapeDisplay != null && shapes.Length > 0)
        {
            // Values past the last sprite reuse it: with three shapes, value 5 shows shapes[2].
            int shapeIndex = Mathf.Clamp(currentValue, 0, shapes.Length - 1);
            shapeDisplay.sprite = shapes[shapeIndex];
        }
    }
}
