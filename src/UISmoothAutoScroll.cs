using UnityEngine;
using UnityEngine.UI;

public class UISmoothAutoScroll : MonoBehaviour
{
    public ScrollRect scrollRect;
    public float scrollSpeed = 0.05f; // Velocità molto lenta
    public bool isMoving = true;

    void Update()
    {
        if (isMoving && scrollRect != null)
        {
            // Scorre verso il basso (0 è il fondo)
            scrollRect.verticalNormalizedPosition -= scrollSpeed * Time.deltaTime;
            
            // Blocca quando arriva al fondo
            if (scrollRect.verticalNormalizedPosition <= 0f)
            {
                // Clamping fixes any overshoot, and clearing isMoving stops the scroll for good
                // until something sets it again.
                scrollRect.verticalNormalizedPosition = 0f;
                isMoving = false;
            }
        }
    }
}
