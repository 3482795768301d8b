/*
 * Puts the first listed player's name from NakamaServer into the text label on this object's first
 * child.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfo : MonoBehaviour
{
    private TextMeshProUGUI _textMeshProUGUI;

    private void Awake()
    {
        _textMeshProUGUI = transform.GetChild(0).GetComponent<TextMeshProUGUI>();
    }

    private void Start()
    {
        // Without a server, the label keeps its current text.
        if (NakamaServer.Instance != null)
        {
            SetText(NakamaServer.Instance.playerList.players[0].playerName);
        }
    }

    public void SetText(string text)
    {
        _textMeshProUGUI.text = text;
    }
}
