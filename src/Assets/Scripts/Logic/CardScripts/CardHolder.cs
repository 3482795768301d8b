/*
 * Board zone that holds played number cards or spell cards for one side. Whether it can take a
 * card is judged from its transform's child count. From the `cards` list it also decides whether
 * the hero's main skill (one matching number card) or sub skill (two) can be used. A number zone
 * kills and clears its cards when the Draw phase begins. Pointer presses fade its highlight in and
 * out.
 */
using System.Collections.Generic;
using Cards;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CardHolder : MonoBehaviour, IDropHandler, IPointerUpHandler, IPointerDownHandler
{
    [SerializeField] private bool isPlayer;
    
    [Header("Visual")]
    [SerializeField] private Image highlight;

    /// <summary>
    /// The skill checks index this list but count transform children, so the list must stay in step
    /// with the children.
    /// </summary>
    [SerializeField] protected List<Card> cards;
    [SerializeField] public CardHolderType cardHolderType;

    public List<Card> Cards()
    {
        return cards;
    }

    private void Start()
    {
        TurnManager.Instance.OnPhaseChanged += KillWhenNewRound;
    }

    private async void KillWhenNewRound(Phase phase)
    {
        // Only number holders are cleared, and only when the phase changes to Draw. Each card's
        // death is awaited in turn before the list is emptied.
        if (cardHolderType != CardHolderType.Num) return;
        if (phase != Phase.Draw) return;
        
        foreach (var numberCard in cards)
        {
            await numberCard.Die();
        }
        cards.Clear();
    }

    public bool IsAvailable()
    {
        switch (cardHolderType)
        {
            case CardHolderType.Num:
                // A number holder counts as available with zero or one child. A spell holder
                // counts as available with up to two. Any other holder type is never available.
                if (transform.childCount <= 1) return true;
                break;
            case CardHolderType.Spell:
                if (transform.childCount <= 2) return true;
                break;
        }
        return false;   
    }

    public bool HeroCardCanUseMainSkill()
    {
        if (transform.childCount != 1) return false;
        if (!(cards[0] is NumberCard)) return false;
        
        var traitList = CombatManager.Instance.GetPlayerHeroCard().GetCardData().trait;
        // Only the first trait of the number card is compared, against every trait of the player's
        // hero.
        var check = traitList.Contains(cards[0].GetCardData().trait[0]);
        
        if (check)
        {
            Debug.Log("hero can use main skill");
            return true;
        }
        return false;
    }
    
    public bool HeroCardCanUseSubSkill()
    {
        if (transform.childCount != 2) return false;
        if (!(cards[0] is NumberCard) || !(cards[1] is NumberCard)) return false;

        var traitList = CombatManager.Instance.GetPlayerHeroCard().GetCardData().trait;
        // Both cards must match. For example, with hero traits A and B, first traits A and B pass,
        // but A and C fail.
        var check1 = traitList.Contains(cards[0].GetCardData().trait[0]);
        var check2 = traitList.Contains(cards[1].GetCardData().trait[0]);
        
        if (check1 && check2)
        {
            Debug.Log("hero can use sub skill");
            return true;
        }
        return false;
    }

    public void AddCard(Card card)
    {
        cards.Add(card);
    }


    public virtual void OnDrop(PointerEventData eventData)
    {
        // The drop is ignored on occupied holders and opponent holders. Otherwise the only action
        // here is the notice shown when it is not this client's turn.
        if (transform.childCount > 0 || !isPlayer) return;
        
        if (!TurnManager.Instance.turnData.isMyTurn)
        {
            NotificationText.Instance.ShowNormal(new Notification()
            {
                description = "You cannot act during opponent's turn"
            });
        }
    }

    public bool HasPlayedFirstNumberCard()
    {
        // Spell holders always report false. A number holder reports true once its list has any
        // card.
        if (cardHolderType == CardHolderType.Spell) return false;
        if (cards.Count == 0)
        {
            return false;
        }

        return true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        highlight.DOFade(0, 0.15f);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        highlight.DOFade(1, 0.15f);
    }
}
