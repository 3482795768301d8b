/*
 * A hero card in the selection grid that asks HeroSelectionManager to place it in a free slot when
 * tapped briefly. Awake shows the card's sprite and renames the object "Hero_" plus the asset
 * name, which SelectedHero uses to find it again. isSelected blocks picking the same card twice
 * until SelectedHero calls ResetSelection.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectingHero : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public CardScriptableObjects cardScriptableObjects;

    [SerializeField] private Image heroImage;
    public bool isSelected;

    private float pointerDownTime;
    private float pointerUpTime;

    private void Awake()
    {
        Initialize();
    }

    private void Initialize()
    {
        heroImage.sprite = cardScriptableObjects.cardSprite;
        name = "Hero_" + cardScriptableObjects.name;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pointerDownTime = Time.time;
        transform.DOScale(0.9f, 0.15f);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pointerUpTime = Time.time;
        transform.DOScale(1, 0.15f).SetEase(Ease.OutBack);
    }

    public void ResetSelection()
    {
        isSelected = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // OnPointerUp fires before OnPointerClick, so both times are current here; a hold of a
        // second or more is not a tap, e.g. down at 3.0 s and up at 4.2 s gives 1.2 and nothing is
        // selected.
        if (pointerUpTime - pointerDownTime >= 1f)
            return;

        if (isSelected)
            return;

        if (!HeroSelectionManager.Instance.ThereAreAvailableSelectedHero())
            return;

        HeroSelectionManager.Instance.SelectHero(this);
        isSelected = true;
    }
}
