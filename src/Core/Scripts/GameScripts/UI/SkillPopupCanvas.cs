/*
 * Runs a fading popup that shows a selected card's art and skills, then routes confirm and target
 * choices. Each Show method stores the card in selectedCard, fades the canvas in and turns input
 * on. Hide fades it out and clears target glow. Confirm either re-enables target choosing for
 * ITarget cards or spawns a chain effect, first locally and then on the server.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SkillPopupCanvas : MonoBehaviour
{
    public static SkillPopupCanvas Instance { get; private set; }
    [SerializeField] private Image heroCardImage;
    [SerializeField] private SkillBoxInformation mainSkillBox;
    [SerializeField] private SkillBoxInformation subSkillBox;
    [Space] [SerializeField] public Card selectedCard;
    private CanvasGroup canvasGroup;
    public bool canChooseTarget = false;
    [SerializeField] private ConfirmButton confirmButton;
    [SerializeField] private ResetButton resetButtonButton;

    private void Awake()
    {
        // The last instance to run Awake becomes Instance.
        Instance = this;
        canvasGroup = GetComponent<CanvasGroup>();
        // The popup stays hidden and ignores clicks until a Show method runs.
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;
    }

    public void Show(Card card , bool mainSkill)
    {
        selectedCard = card;
        canvasGroup.DOFade(1, 0.35f);
        canvasGroup.blocksRaycasts = true;
        canvasGroup.interactable = true;
        heroCardImage.sprite = selectedCard.slot.cardVisual.CardSprite().GetSprite();

        mainSkillBox.SetSkill(card.GetCardData());
        subSkillBox.SetSkill(card.GetCardData());

        // mainSkill picks which of the two boxes is marked usable.
        if (mainSkill)
        {
            mainSkillBox.ShowUsable();
            subSkillBox.ShowUnusable();
        }
        else
        {
            mainSkillBox.ShowUnusable();
            subSkillBox.ShowUsable();
        }
    }

    public void ShowForChoosingTarget(Card card)
    {
        canChooseTarget = true;
        selectedCard = card;
        heroCardImage.sprite = selectedCard.slot.cardVisual.CardSprite().GetSprite();

        // Only the main box is updated here; the sub box and the buttons keep their last state.
        mainSkillBox.ShowSkillWhenChoosing(selectedCard.cardData);
        canvasGroup.DOFade(1, 0.35f);
        canvasGroup.blocksRaycasts = true;
        canvasGroup.interactable = true;
    }

    public void ShowNormal(Card card)
    {
        selectedCard = card;
        heroCardImage.sprite = selectedCard.slot.cardVisual.CardSprite().GetSprite();
        mainSkillBox.SetSkill(card.cardData);
        canvasGroup.DOFade(1, 0.35f);
        canvasGroup.blocksRaycasts = true;
        canvasGroup.interactable = true;

        // Burst spells hide confirm and reset; all other cards show both.
        if (card.cardData.cardType == Cards.TypeOfCard.Spell &&
            card.cardData.spellType == Cards.SpellType.Burst)
        {
            confirmButton.Hide();
            resetButtonButton.Hide();
        }
        else
        {
            confirmButton.Show();
            resetButtonButton.Show();
        }
    }

    public void Hide()
    {
        canChooseTarget = false;
        canvasGroup.DOFade(0, 0.35f);
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;
        // Only targeting cards have target glows to clear.
        if (selectedCard is not ITarget iCardTarget) return;
        foreach (var card in iCardTarget.target)
        {
            card.slot.cardVisual.CardSprite().HideGlow();
        }
    }
    
    public async void Confirm()
    {
        Hide();
        // Hide has just cleared canChooseTarget, so targeting cards set it back and skip the chain
        // effect.
        if (selectedCard is ITarget)
        {
            canChooseTarget = true;
            return;
        }
        // The chain effect spawns locally before the server call is awaited.
        PlaySceneManager.Instance.chainManager.SpawnChainEffect(selectedCard);

        await NakamaServer.Instance.ServerRPC_SpawnChainEffect(selectedCard.GetCardData());
    }

    public async void ChooseTarget(Card card)
    {
        // Throws InvalidCastException if selectedCard is not an ITarget.
        var iCardTarget = (ITarget)selectedCard;
        await iCardTarget.ChooseTarget(card);
    }

    public void DisplayTarget(Card card)
    {
        card.slot.cardVisual.CardSprite().ShowGlow();
    }
}
