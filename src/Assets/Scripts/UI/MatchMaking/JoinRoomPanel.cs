/*
 * Popup for typing a room id, slid in and out with DOTween over 0.15 s. The panel starts hidden
 * from Awake, and AttemptToJoinRoom passes the typed id to NakamaServer.JoinMatch.
 */
using DG.Tweening;
using Nakama;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class JoinRoomPanel : MonoBehaviour
{
    [SerializeField] private NakamaServer nakamaServer;

    [SerializeField] private RectTransform popUpRectTransform;
    [SerializeField] private TMP_InputField roomIdInput;

    private Image background;

    private void Awake()
    {
        background = GetComponent<Image>();
        Hide();
    }

    public void AttemptToJoinRoom()
    {
        nakamaServer.JoinMatch(roomIdInput.text);
    }

    public void Show()
    {
        popUpRectTransform.DOAnchorPosY(0, .15f);
        // The dimming background takes raycasts only while shown, so taps pass through it once it
        // is hidden.
        background.raycastTarget = true;
        background.DOFade(0.7843137f, .15f);
    }

    public void Hide()
    {
        popUpRectTransform.DOAnchorPosY(-2000, .15f);
        background.raycastTarget = false;
        background.DOFade(0, .15f);
    }
}
