/*
 * Scene-level singleton that lets menu scripts reach the lobby panel, the player info UI, and the
 * main and mode body sections.
 */
using UnityEngine;
using Lobby;

namespace MainMenu
{
    public class MainMenuManager : MonoBehaviour
    {
        public static MainMenuManager Instance { get; private set; }
        public LobbyPanel lobbyPanel;
        public PlayerInfoUI playerInfoUI;

        [Header("Body Section")]
        public Body bodyMain;
        public Body bodyMode;

        private void Awake()
        {
            // Instance is only usable after this Awake runs; a later instance that wakes replaces
            // an earlier one.
            Instance = this;
        }
    }
}
