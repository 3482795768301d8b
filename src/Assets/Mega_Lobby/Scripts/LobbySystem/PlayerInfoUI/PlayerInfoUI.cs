/*
 * Shows the username and user id of a Nakama session in two text fields when Display is called.
 */
using Nakama;
using TMPro;
using UnityEngine;


public class PlayerInfoUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI playerNameText;
    [SerializeField] private TextMeshProUGUI idText;

    public void Display(ISession iSession)
    {
        playerNameText.text = iSession.Username;
        idText.text = iSession.UserId;
    }
}
