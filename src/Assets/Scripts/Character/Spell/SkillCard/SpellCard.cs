/*
 * Base behaviour for spell cards: per-card setup, resolving Burst and Special spells when the
 * player drops them, and routing taps and long presses. Initialize hooks the card to TurnManager
 * phase changes and GameManager condition events, which drive the one-round wait and the debuff
 * list. A short tap runs HandleEventsInSpellPhase, and every check there must pass before a Quick
 * spell opens the skill popup.
 */
using System;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;
using Cards;

public abstract class SpellCard : Card
{
    /// <summary>
    /// Counts the Draw phases the card must spend out of hand before a Quick spell can be used;
    /// Burst spells keep 0.
    /// </summary>
    public int remainingRoundToUse = 0;
    private bool canPlay = false;

    public override CardData GetCardData()
    {
        return cardData;
    }

    public void Awake()
    {
        slot = GetComponent<Slot>();
    }

    public override async void Initialize(CardData cardData)
    {
        cardData.cardDebuffList = new ();
        this.cardData = cardData;
        
        name = cardData.isPlayer ? $"SpellCard_Player_{cardData.name}" : $"SpellCard_Enemy_{cardData.name}";

        if (GetCardData().spellType != SpellType.Burst)
        {
            remainingRoundToUse = 1;
            TurnManager.Instance.OnPhaseChanged += ReduceRemainingRound;
        }
        GameManager.Instance.OnAddNewCondition += AddDebuff;
        TurnManager.Instance.OnPhaseChanged += ReduceDebuffIfContain;
    }

    //// Executed by target spell card when it is dropped
    //// From player
    public override async void ExecuteWhenGetDropped(bool fromPlayer)
    {
        if (!fromPlayer)
            return;

        // Burst and Special spells resolve at once. The card is revealed and its effect applied,
        // then after a 750 ms pause it is removed locally, its death is reported to the server,
        // and the turn passes.
        if (cardData.spellType == SpellType.Burst || cardData.spellType == SpellType.Special)
        {
            slot.cardVisual.CardSprite().RevealOpponentCard(this);
            await PerformEffect();
            await Task.Delay(750);
            await Die();
            await NakamaServer.Instance.ServerRPC_CardDie(cardData);

            TurnManager.Instance.PassTurnAutomatically();
        }

    }
    /// <summary>
    /// Only the player's spells record conditions. Each condition is copied into a new CardDebuff,
    /// so duplicates are kept as separate entries.
    /// </summary>
    public override void AddDebuff(CardDebuff newDebuff)
    {
        if (!cardData.isPlayer)
            return;
        CardDebuff cardDebuff = new()
        {
            conditionName = newDebuff.conditionName,
            free = newDebuff.free,
            turnRemaining = newDebuff.turnRemaining
        };
        cardData.cardDebuffList.Add(cardDebuff);
    }
    private void ReduceRemainingRound(Phase phase)
    {
        // E.g. a Quick spell placed with 1 round left reaches 0 on the next Draw phase and becomes
        // usable. The count keeps falling below 0 afterwards, which the > 0 check still treats as
        // usable.
        if (phase == Phase.Draw)
        {
            if (!slot.cardVisual.inHand)
            {
                remainingRoundToUse--;
            }
        }
    }
    public void Decrement()
    {
        for (int i = 0; i < cardData.cardDebuffList.Count; i++)
        {
            cardData.cardDebuffList[i].DecrementTurn();
        }
    }

    private async void HandleEventsInSpellPhase()
    {
        // Target selection takes priority: while the popup is choosing a target, a tap on any
        // spell card, including the opponent's, becomes that choice.
        if (SkillPopupCanvas.Instance.canChooseTarget)
        {
            SkillPopupCanvas.Instance.ChooseTarget(this);
            return;
        }
        //// Only perform for player
        if (!cardData.isPlayer)
            return;

        // Already in hand
        if (slot.cardVisual.inHand)
            return;

        // If it is not player's turn return.
        if (!TurnManager.Instance.IsMyTurn())
        {
            NotificationText.Instance.ShowNormal(new Notification() { description = "You cannot act during opponent's turn" });
            return;
        }
        if (TurnManager.Instance.currentPhase != Phase.SpellCard)
            return;

        // Burst and Special spells do nothing on tap because they resolve when dropped; of the
        // remaining types, only Quick spells go on to the popup.
        if (cardData.spellType == SpellType.Burst || cardData.spellType == SpellType.Special)
        {
        }
        else
        {
            slot.cardVisual.CardSprite().RevealOpponentCard(this);
            if (cardData.spellType == SpellType.Quick)
            {
                if (!FreeFromDebuff())
                    return;
                if (remainingRoundToUse > 0)
                {
                    NotificationText.Instance.ShowNormal(new Notification() { description = "You must wait for 1 round to use this card" });
                    return;
                }
                if (!PassCondition())
                    return;
                AnimateCardWhenStartChoosingTarget();
                if (this is ITarget selectedSpellCard)
                {
                    selectedSpellCard.StartChoosingTarget();
                }
                SkillPopupCanvas.Instance.ShowNormal(this);
            }
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        pointerDownTime = Time.time;
    }
    public override void OnPointerUp(PointerEventData eventData)
    {
        if (slot.wasDragged)
            return;

        pointerUpTime = Time.time;
        // Taps of 0.25 s or less act on the card, holds longer than 0.5 s and shorter than 1 s
        // open the detail panel, and other lengths do nothing; drags are ignored entirely.
        if (pointerUpTime - pointerDownTime <= 0.25f)
        {
            HandleEventsInSpellPhase();
        }
        else if (pointerUpTime - pointerDownTime > 0.5 && pointerUpTime - pointerDownTime < 1f)
        {
            CardDetail.Instance.Show(this);
        }
    }
}
