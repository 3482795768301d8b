/*
 * Slides and fades a menu panel with DOTween. Show drops the panel 100 units, then tweens it 100
 * back up to its start. After 0.1 seconds it fades in and enables input. Hide tweens it 100 higher
 * and fades it out after 0.1 seconds. When the move ends, it drops back 100, so the next Show
 * starts from the same place.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace MainMenu
{
    public class Body : MonoBehaviour
    {
        RectTransform _rectTransform;
        CanvasGroup _canvasGroup;

        private void Awake()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            _rectTransform = GetComponent<RectTransform>();
        }
        
        public void Show()
        {
            _rectTransform.anchoredPosition += Vector2.up * -100;
            StartCoroutine(ShowRoutine());
        }

        public void Hide()
        {
            StartCoroutine(HideRoutine());
        }

        IEnumerator ShowRoutine()
        {
            // SetRelative makes 100 an offset from the current Y, not a target position.
            _rectTransform.DOAnchorPosY(100, 0.35f).SetRelative()
                .SetEase(Ease.OutExpo);
            yield return new WaitForSeconds(0.1f);
            _canvasGroup.DOFade(1, 0.15f);
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
        }

        IEnumerator HideRoutine()
        {
            _rectTransform.DOAnchorPosY(100, 0.35f).SetRelative().SetEase(Ease.OutExpo).OnComplete(() =>
            {
                _rectTransform.anchoredPosition += Vector2.up * -100;
            });
            yield return new WaitForSeconds(0.1f);
            _canvasGroup.DOFade(0, 0.15f);
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
        }
    }
}
