/*
 * Keeps a scene-wide singleton that holds a static game state, shows or hides an optional
 * spotlight's GameObject, and quits the application on request.
 */
using UnityEngine;

public class MainController : MonoBehaviour
{
    public static MainController Instance { get; private set; }

    public static GameState state = GameState.InMenu;

    [SerializeField]
    private Light spotLight;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public void EnableLight(bool enable)
    {
        spotLight?.gameObject.SetActive(enable);
    }

    public void Exit()
    {
        Application.Quit();
    }
}
