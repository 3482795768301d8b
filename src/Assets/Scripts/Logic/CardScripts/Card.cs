/*
 * Base behaviour for every card. It subscribes to turn and play events to light a glow on playable
 * cards in hand. Its checks decide whether a card may be played, and debuffs block both play and
 * effects. Its default async methods only wait and log, and subclasses override them for
 * targeting, effects and death. It also animates the card when targeting starts and stops. The
 * card's slot and its visual must already be set, because almost every method goes through
 * `slot.cardVisual`.
 */
using System.Threading.Tasks;
using Cards;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public abstract class Card : MonoBehaviour, IDebuff, IPointerUpHandler, IPointerDownHandler
{
    public CardData cardData;
    public Slot slot;
    public bool isDead;
    protected float pointerDownTime;
    protected float pointerUpTime;

    public abstract CardData GetCardData();

    public abstract bool PassCondition();

    public abstract void AddDebuff(CardDebuff newDebuff);

    public abstract void ExecuteWhenGetDropped(bool fromPlayer);

    private void Start()
    {
        // Glow is rechecked when this client gets the turn and whenever the player's card manager
        // reports a played card, and it is cleared when the turn passes.
        TurnManager.Instance.OnGetTurn += ShowGlowIfPossible;
        TurnManager.Instance.OnPassTurn += HideGlow;
        GameManager.Instance.playerCardManager.OnPlayCard += ShowGlowIfPossible;
    }

    protected void ReduceDebuffIfContain(Phase phase)
    {
        // Debuff countdowns advance only in the spell-card phase, and every debuff in the list
        // loses one turn.
        if (phase != Phase.SpellCard) return;
        foreach (var debuff in cardData.cardDebuffList)
        {
            debuff.DecrementTurn();
        }
    }


    protected async void ShowGlowIfPossible(object sender, System.EventArgs e)
    {
        // The check runs one second after the event, so it reads the turn and phase state as they
        // are by then.
        await Task.Delay(1000);
        if (!TurnManager.Instance.IsMyTurn()) return;
        // Only the local player's live cards that are still in hand can glow, and any old glow is
        // cleared before the phase decides again.
        if (!(cardData.isPlayer && !isDead) || !slot.cardVisual.inHand) return;
        slot.cardVisual.CardSprite().HideGlow();
        
        switch (TurnManager.Instance.currentPhase)
        {
            // Spell cards glow in the spell phase without calling PassCondition. Number cards glow
            // in the number phase only when PassCondition also holds.
            case Phase.SpellCard when this is SpellCard:
                Debug.Log(name + " can show glow", gameObject);
                slot.cardVisual.CardSprite().ShowGlow();
                break;
            case Phase.NumberCard when this is NumberCard:
                if (!PassCondition()) return;
                Debug.Log(name + " can show glow", gameObject);
                slot.cardVisual.CardSprite().ShowGlow();
                break;
        }
    }

    protected async void HideGlow(object sender, System.EventArgs e)
    {
        slot.cardVisual.CardSprite().HideGlow();
    }

    public virtual void Initialize(CardData cardData)
    {
    }

    public bool FreeFromDebuff()
    {
        // The first debuff that has not completed shows a notice and blocks the card. For example,
        // a debuff with turnRemaining 2 shows "...for 2 rounds". An empty list returns true.
        foreach (var debuff in GetCardData().cardDebuffList)
        {
            if (debuff.HasCompleted()) continue;
            var name = debuff.conditionName;
            var turn = debuff.turnRemaining.ToString();
            NotificationText.Instance.ShowNormal(new Notification()
            {
                description = "This card got " + name + " for " + turn + " rounds"
            });
            return false;
        }

        return true;
    }

    public virtual async Task PerformEffect()
    {
        // The base effect is two one-second waits with logs, so a caller that awaits it is held
        // for about two seconds.
        await Task.Delay(1000);

        Debug.Log(GetCardData().name + " start perform effect animation");
        
        await Task.Delay(1000);

        Debug.Log(GetCardData().name + " perform effect");
    }

    protected bool CanPerform()
    {
        if (!FreeFromDebuff()) return false;

        return true;
    }

    public virtual async Task GetTargeted()
    {
        await Task.Delay(100);
        Debug.Log(GetCardData().name + " get targeted");
    }

    public virtual async Task Die()
    {
        // isDead is set first, so ShowGlowIfPossible skips this card from now on.
        isDead = true;
        slot.cardVisual.CardSprite().Flip();
        Debug.Log(GetCardData().name + " died", gameObject);

        // Hero cards stay on the board face-flipped and never reach the graveyard. Other cards are
        // reset to scale 1, have their state switched off and are handed to the graveyard manager.
        if (this is HeroCard)
        {
            slot.cardVisual.CardSprite().Hero_OnTakeDamage(0);
            return;
        }

        slot.cardVisual.transform.DOScale(1f, 0.15f);
        slot.cardVisual.ChangeState(false);
        GraveyardManager.Instance.SendToGraveyard(this);
    }

    public bool CardIsPlayable()
    {
        if (!TurnManager.Instance.IsMyTurn()) return false;

        // Card implements IDebuff, so every card passes through this debuff check.
        if (this is IDebuff card)
        {
            if (!card.FreeFromDebuff())
            {
                return false;
            }
        }

        // Only Burst spells and number cards need PassCondition. Other spell types are playable
        // whenever it is this client's turn and no debuff is active.
        if (this is SpellCard spell && spell.cardData.spellType == SpellType.Burst)
        {
            if (!PassCondition())
            {
                return false;
            }
        }

        if (this is NumberCard && !PassCondition())
        {
            return false;
        }

        return true;
    }

    #region DraggingAnimation

    public void AnimateCardWhenStartChoosingTarget()
    {
        slot.cardVisual.TurnCardTiltOn();
        slot.cardVisual.TurnOnShadow();
        slot.cardVisual.CardSprite().transform.DOScale(1.05f, 0.15f).SetEase(Ease.OutBack);
        // The moves are relative: start lifts the card by -60 on local z and stop adds 60 back.
        // The two calls must come in pairs, or the offset piles up.
        slot.cardVisual.CardSprite().transform.DOLocalMove(Vector3.forward * -60, 0.15f).SetEase(Ease.OutBack).SetRelative();
    }

    public void AnimateCardWhenStopChoosingTarget()
    {
        slot.cardVisual.TurnCardTiltOff();
        slot.cardVisual.TurnOffShadow();
        slot.cardVisual.CardSprite().transform.DOScale(1f, 0.15f).SetEase(Ease.InBack);
        slot.cardVisual.CardSprite().transform.DOLocalMove(Vector3.forward * 60f, 0.15f).SetEase(Ease.InBack).SetRelative();
    }

    #endregion


    #region SelectAnimation

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        Debug.Log("pointer down");
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        Debug.Log("pointer up");
    }

    #endregion
}
