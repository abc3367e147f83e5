/*
 * Tints a label with hexFocusColor while its UI element is selected and sets it back to white on
 * deselect, through the EventSystem select handlers.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using TMPro;

public class SliderLabelFocusable : MonoBehaviour,ISelectHandler, IDeselectHandler
{
    public TextMeshProUGUI myLabel;
    public string hexFocusColor = "#FFD700"; // Golden color in Hex

    public void OnSelect(BaseEventData eventData )
    {
        // If the hex string does not parse, the label keeps its current color.
        if (ColorUtility.TryParseHtmlString(hexFocusColor, out Color newColor))
        {
            myLabel.color = newColor;
        }
    }
    public void OnDeselect(BaseEventData eventData)
    {
        myLabel.color = Color.white;
    }
}
