/*
 * Hover styling and click forwarding for a game-over button: pointer enter applies the hover
 * colours to buttonImage and buttonText, pointer exit restores the normal ones, and Start sets the
 * normal style and makes the Button on this object invoke onClickCallback.
 */
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events; 

public class GameOverButtonsUtility : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Colori")]
    public Color normalColor = Color.white;
    public Color hoverColor = Color.gray;
    public Color textNormalColor = Color.black;
    public Color textHoverColor = Color.yellow;

    [Header("Riferimenti")]
    public Image buttonImage;
    public TextMeshProUGUI buttonText;

    [Header("Eventi")]
    public UnityEvent onClickCallback;

    void Start()
    {        
        ResetStyle();
        
        Button btn = GetComponent<Button>();
        if (btn != null)
        {
            // Wired only when a Button component is on the same GameObject; otherwise
            // onClickCallback is never raised from here.
            btn.onClick.AddListener(() => onClickCallback.Invoke());
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        buttonImage.color = hoverColor;
        buttonText.color = textHoverColor;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ResetStyle();
    }

    void ResetStyle()
    {
        buttonImage.color = normalColor;
        buttonText.color = textNormalColor;
    }
}
