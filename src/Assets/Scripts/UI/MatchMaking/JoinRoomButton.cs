/*
 * Joins a Nakama match on click by passing the typed room id to NakamaServer.JoinMatch. Awake
 * attaches the listener, so the object needs a Button component.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class JoinRoomButton : MonoBehaviour
{
    [SerializeField] private NakamaServer nakamaServer;
    [SerializeField] private TMP_InputField roomIdInput;

    private Button button;

    private void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(Click);
    }

    private void Click()
    {
        nakamaServer.JoinMatch(roomIdInput.text);
    }
}
