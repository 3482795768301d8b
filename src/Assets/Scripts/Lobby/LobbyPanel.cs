/*
 * Lobby panel that stays hidden until Show is called with the current player list. It then
 * displays the match name and either a waiting indicator or both players. Awake hides it through
 * its CanvasGroup, so the GameObject needs that component, and Show must run after Awake.
 */
using System;
using UnityEngine;
using TMPro;

namespace Lobby
{
    public class LobbyPanel : MonoBehaviour
    {
        public TextMeshProUGUI roomId;
        CanvasGroup _canvasGroup;
        public WaitingForOpponentUI waitingForOpponentUI;
        public LobbyPlayerDisplay leftPlayer;
        public LobbyPlayerDisplay rightPlayer;


        void Awake()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
        }

        public void Show(PlayerList playerList)
        {
            // The room label comes from the NakamaServer singleton's matchName, not from the
            // player list.
            roomId.text = NakamaServer.Instance.matchName;
            _canvasGroup.alpha = 1;
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            DisplayWaitingOpponentUI(playerList);
        }

        void DisplayWaitingOpponentUI(PlayerList playerList)
        {
            //display the UI is searching for match
            if (playerList.players.Count < 2)
            {
                // Requires at least one player. With fewer than two, only the first is handed to
                // the waiting UI.
                waitingForOpponentUI.Display(playerList.players[0]);
            }
            else
            {
                // With two or more players, the first two fill the left and right slots; any
                // further players are not shown.
                waitingForOpponentUI.Hide();
                leftPlayer.Display(playerList.players[0]);
                rightPlayer.Display(playerList.players[1]);
            }
        }
    }
}
