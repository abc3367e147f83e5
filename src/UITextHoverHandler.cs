using UnityEngine;
using UnityEngine.EventSystems;

public class UITextHoverHandler : MonoBehaviour, IPointerEnterHandler
{
    /// <summary>
    /// This must match the case order in UIListMenu.ExecuteAction.
    /// </summary>
    public int itemIndex; // 0=Start, 1=Options, 2=Credits, 3=Quit
    private UIListMenu mainMenu;

    void Start()
    {
        // Automatically find the manager in the scene
        mainMenu = GetComponentInParent<UIListMenu>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (mainMenu != null)
        {
            mainMenu.HighlightSelection(itemIndex);
        }
    }
}
