/// <summary>
/// Anything the player can use with the Interact action.
/// </summary>
public interface IInteractable
{
    void OnInteract();
}
