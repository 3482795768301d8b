/*
 * Shows one chosen hero in a slot and lets the player undo the choice by tapping it. SelectHero
 * fills the slot's sprite and formatted name from a SelectingHero card. On release, a filled slot
 * clears itself and finds the matching grid card by the "Hero_" plus asset name that SelectingHero
 * gives its object. It then tells both HeroSelectionManager and that card to reset.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectedHero : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private CardScriptableObjects cardScriptableObjects;

    [HideInInspector] public bool isSelected;

    [SerializeField] private Image heroImage;
    [SerializeField] private TextMeshProUGUI heroName;

    private void Awake()
    {
        heroImage.sprite = null;
        heroName.text = "";
    }

    public void SelectHero(SelectingHero selectingHero)
    {
        isSelected = true;
        cardScriptableObjects = selectingHero.cardScriptableObjects;
        heroImage.sprite = cardScriptableObjects.cardSprite;
        heroName.text = HeroNameStringFormatter.FormatCapitalizedString(cardScriptableObjects.cardData.name);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        transform.DOScale(0.9f, 0.15f);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        transform.DOScale(1, 0.15f).SetEase(Ease.OutBack);

        if (!isSelected)
            return;

        isSelected = false;
        heroImage.sprite = null;
        heroName.text = "";

        // The lookup depends on SelectingHero having renamed its object to "Hero_" plus the same
        // asset name; if no object has that name, Find returns null and GetComponent throws.
        SelectingHero selectingHero =
            GameObject.Find("Hero_" + cardScriptableObjects.name).GetComponent<SelectingHero>();

        HeroSelectionManager.Instance.ResetSelection(cardScriptableObjects);
        selectingHero.ResetSelection();
    }
}
