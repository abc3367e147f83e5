/// <summary>
/// Main menu entries, in the menu's child order.
/// </summary>
public enum MenuAction
{
    Start,
    Options,
    Credits,
    Quit
}
