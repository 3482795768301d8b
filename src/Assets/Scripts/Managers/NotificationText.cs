/*
 * Slides a message up into place with DOTween and fades it. Show is fired by the server's
 * notification event: it fades the text itself in, then fades it out when the slide completes.
 * ShowNormal and the editor test button instead fade the whole CanvasGroup in and hide it after
 * one second. Each call first shifts the panel 60 units down and then tweens it back to y = 0.
 */
using System.Threading.Tasks;
using DG.Tweening;
using EditorAttributes;
using TMPro;
using UnityEngine;

public class NotificationText : MonoBehaviour
{
    public static NotificationText Instance { get; private set; }

    private TextMeshProUGUI text;
    private RectTransform rectTransform;
    private CanvasGroup canvasGroup;

    [ButtonField(nameof(ShowTest), "", 18f)]
    [SerializeField] private EditorAttributes.Void test;

    private void Awake()
    {
        Instance = this;
        rectTransform = GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();

        // The first child must hold the TextMeshProUGUI.
        text = transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        text.text = "";
    }

    void Start()
    {
        // Only subscribes when the server singleton already exists at Start; otherwise server
        // notifications are not shown.
        if (NakamaServer.Instance != null)
        {
            NakamaServer.Instance.NakamaServer_OnShowNotification += Show;
        }
    }

    #region Specific Notification

    private void Show(Notification notification)
    {
        text.color = new Color32(255, 255, 255, 0);
        
        // The offset is relative but the tween target is absolute, so the panel always settles at
        // y = 0.
        rectTransform.anchoredPosition += Vector2.up * -60;
        text.DOFade(1, 0.25f);
        rectTransform.DOAnchorPosY(0, 0.75f)
            .SetEase(Ease.OutExpo)
            .OnComplete(() => { text.DOFade(0, 0.25f); });
        
        text.text = notification.description;
    }

    #endregion

    #region Normal Notification
    
    public async void ShowNormal(Notification notification)
    {
        rectTransform.anchoredPosition += Vector2.up * -60;
        canvasGroup.DOFade(1, 0.25f);
        rectTransform.DOAnchorPosY(0, 0.75f)
            .SetEase(Ease.OutExpo);
        
        text.text = notification.description;
        await Task.Delay(1000);
        Hide();
    }

    private async void ShowTest()
    {
        rectTransform.anchoredPosition += Vector2.up * -60;
        canvasGroup.DOFade(1, 0.25f);
        rectTransform.DOAnchorPosY(0, 0.75f)
            .SetEase(Ease.OutExpo);
        
        text.text = "Must be in defense state";
        await Task.Delay(1000);
        Hide();
    }

    private void Hide()
    {
        canvasGroup.DOFade(0, 0.15f);
    }
    #endregion
}
