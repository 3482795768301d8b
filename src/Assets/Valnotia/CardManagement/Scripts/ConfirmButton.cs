/*
 * Turns a button click into the resolution of the card chosen in the skill popup, and shows or
 * hides the button through its CanvasGroup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmButton : MonoBehaviour
{
    private Button button;
    private CanvasGroup canvasGroup;

    private void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(ConfirmUsingEffect);
        canvasGroup = GetComponent<CanvasGroup>();
    }


    /// <summary>
    /// Steps run in order: the effect is awaited before the card animation and popup hide; spell
    /// cards other than Burst or Special then die locally before the server is told.
    /// </summary>
    private async void ConfirmUsingEffect()
    {
        Debug.Log("click confirm button");
        Card card = SkillPopupCanvas.Instance.selectedCard;

        await card.PerformEffect();
        
        card.AnimateCardWhenStopChoosingTarget();

        
        SkillPopupCanvas.Instance.Hide();


        if (card is SpellCard)
        {
            if (card.cardData.spellType != Cards.SpellType.Burst && card.cardData.spellType != Cards.SpellType.Special)
            {
                // move card spell to grave yard
                await card.Die();
                await NakamaServer.Instance.ServerRPC_CardDie(card.cardData);
            }
        }
    }

    /// <summary>
    /// Visibility, clicks and raycast blocking are toggled together, leaving the GameObject itself
    /// active.
    /// </summary>
    public void Show()
    {
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    public void Hide()
    {
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }
}
