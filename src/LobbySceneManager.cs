/*
 * Sets the window to 1920 by 1080 in windowed mode when the lobby scene loads.
 */
using UnityEngine;

public class LobbySceneManager : MonoBehaviour
{
    private void Awake()
    {
        Screen.SetResolution(1920, 1080, FullScreenMode.Windowed);
    }
}
