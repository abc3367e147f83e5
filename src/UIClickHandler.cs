/*
 * Passes a pointer click on this UI object to a UnityEvent with the clicked GameObject, playing
 * confirmSound first unless it is muted or unassigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

    public class UIClickHandler : MonoBehaviour, IPointerClickHandler
    {
        public UnityEvent<GameObject> scriptableGameObject;
        public bool muteSound;
        public AudioSource confirmSound;
        public void OnPointerClick(PointerEventData eventData )
        {
            // A null event skips both the sound and the call.
            if (scriptableGameObject !=null)
            {
                if (!muteSound && confirmSound != null)
                {
                    confirmSound.Play();
                }
                scriptableGameObject.Invoke(this.gameObject);
            }
        }
    }
