/*
 * Hover feedback for a UI element: entering punches the scale and fades a border image in, and
 * exiting kills that fade by its id, rescales to one and fades the border out.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonVisual : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Image borderLine;

    private void Awake()
    {
        // The border starts fully transparent, so it only shows while hovered.
        borderLine.color = new Color32(255, 255, 255, 0);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        transform.DOPunchScale(Vector3.one * 0.045f, 0.25f, 5, 0f).SetEase(Ease.OutExpo);
        borderLine.DOFade(1f, 0.25f).SetEase(Ease.OutExpo).SetId("border_line_tween");
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        DOTween.Kill("border_line_tween");
        transform.DOScale(Vector3.one, 0.15f);
        borderLine.DOFade(0f, 0.15f);
    }
}
