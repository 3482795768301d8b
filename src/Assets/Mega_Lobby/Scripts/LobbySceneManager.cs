/*
 * Sets a windowed 1920x1080 resolution when the lobby scene object wakes.
 */
using UnityEngine;

public class LobbySceneManager : MonoBehaviour
{
    void Awake()
    {
        Screen.SetResolution(1920, 1080, FullScreenMode.Windowed);
    }
}
