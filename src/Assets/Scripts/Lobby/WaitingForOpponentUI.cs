/*
 * Waiting panel shown during matchmaking, with the player's name and an elapsed-time counter.
 * Awake hides the CanvasGroup and blocks input, so it must run before Display. Display shows the
 * panel at once, resets the timer and sets _isShowed. While that flag is set, Update adds frame
 * time and rewrites the counter. Hide fades the panel and scales it up over 0.25 seconds, and
 * stops the counter.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

namespace Lobby
{
    public class WaitingForOpponentUI : MonoBehaviour
    {
        CanvasGroup _canvasGroup;
        [SerializeField] TextMeshProUGUI usernameText;
        [SerializeField] TextMeshProUGUI findMatchCounterText;
        float currentTime;
        bool _isShowed;

        void Awake()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
        }


        void Update()
        {
            if (!_isShowed)
            {
                return;
            }

            currentTime += Time.deltaTime;

            int minutes = Mathf.FloorToInt(currentTime / 60);
            // For example, 125.7 seconds gives 2 minutes and 5 seconds, shown as 2:05 because of
            // the two-digit format.
            int seconds = Mathf.FloorToInt(currentTime % 60);
            findMatchCounterText.text = "Thoi gian tim tran: \n" + string.Format("{0}:{1:00}", minutes, seconds);
        }

        public void Display(PlayerData playerData)
        {
            _canvasGroup.alpha = 1;
            _canvasGroup.blocksRaycasts = true;
            _canvasGroup.interactable = true;
            usernameText.text = playerData.playerName;
            currentTime = 0;
            _isShowed = true;

        }


        public void Hide()
        {
            // Display sets alpha without a tween and leaves this 1.25 scale as it is.
            _canvasGroup.DOFade(0, 0.25f).SetEase(Ease.OutExpo);
            _canvasGroup.blocksRaycasts = false;
            _canvasGroup.interactable = false;
            _isShowed = false;
            transform.DOScale(Vector3.one * 1.25f, 0.25f).SetEase(Ease.OutExpo);
        }
    }
}
