/// <summary>
/// Menu or play; Load sets InMenu and Program prints it.
/// </summary>
public enum GameState
{
    InMenu,
    InGame
}
