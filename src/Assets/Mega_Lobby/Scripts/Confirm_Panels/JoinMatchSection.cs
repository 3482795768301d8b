/*
 * A button click passes the typed match id text to the Nakama server singleton to join that match.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class JoinMatchSection : MonoBehaviour
{
    public TMP_InputField id;
    [SerializeField] private Button _button;

    private void Awake()
    {
        _button.onClick.AddListener(EnterRoom);
    }

    private void EnterRoom()
    {
        NakamaServer.Instance.JoinMatch(id.text);
    }
}
