/*
 * Lobby slot that shows one player's name and id, animated in with DOTween. Awake collapses the
 * slot to zero width and makes it transparent and non-interactive. Display then tweens it open and
 * fills in the text, using placeholder text when no player data is given.
 */
using UnityEngine;
using TMPro;
using JetBrains.Annotations;
using DG.Tweening;

namespace Lobby
{
    public class LobbyPlayerDisplay : MonoBehaviour
    {
        CanvasGroup _canvasGroup;
        RectTransform _rectTransform;
        [SerializeField] TextMeshProUGUI playerNameText;
        [SerializeField] TextMeshProUGUI playerIdText;

        void Awake()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            _canvasGroup.alpha = 0;
            _canvasGroup.blocksRaycasts = false;
            _canvasGroup.interactable = false;
            _rectTransform = GetComponent<RectTransform>();
            // Only the width is zeroed and the height is kept, so Display can tween the slot open
            // horizontally.
            _rectTransform.sizeDelta = new Vector2(0, _rectTransform.sizeDelta.y);
        }

        public void Display([CanBeNull] PlayerData playerData)
        {
            // The slot widens to 960 over 0.25 s and fades in over 0.15 s. Interaction is enabled
            // immediately, before either tween finishes.
            _rectTransform.DOSizeDelta(new Vector2(960, _rectTransform.sizeDelta.y), 0.25f)
                .SetEase(Ease.OutExpo);
            _canvasGroup.DOFade(1, 0.15f).SetEase(Ease.OutExpo);
            _canvasGroup.blocksRaycasts = true;
            _canvasGroup.interactable = true;

            // With null data the slot still opens, but shows placeholder text instead of player
            // details.
            if (playerData == null)
            {
                playerNameText.text = "Wating for opponent";
                playerIdText.text = "ID: unknown";
                return;
            }
            playerNameText.text = playerData.playerName;
            playerIdText.text = "ID: " + playerData.playerId;
        }
    }
}
