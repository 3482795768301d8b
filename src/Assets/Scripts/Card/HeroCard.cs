/*
 * Base hero card: after a one-second delay it registers with its side's card manager, then turns
 * short taps into pre-combat selection or spell-phase skill use, and holds of 0.5 to 1 s into a
 * detail view. Attack applies hunt marks as damage, then lunges the parent slot in a coroutine.
 * Reset tweens the slot back to the position captured in Awake. TakeDamage awaits Die before
 * marking the card dead.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using Core;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class HeroCard : Card, IHuntedHandler
{
    /// <summary>
    /// Timing and easing for the attack lunge; cardFollowSpeed is applied to the visual during the
    /// lunge, and Reset sets it back to 15.
    /// </summary>
    readonly float waitTime = 0.075f;
    readonly int cardFollowSpeed = 35;
    readonly float bounceBackTime = 1f;
    readonly Ease bounceBackEase = Ease.OutExpo;
    Vector2 originalPos;
    RectTransform parent;

    public int huntMarkCount { get; set; }

    public abstract void GetTargeted(Card source);

    void Awake()
    {
        slot = GetComponent<Slot>();
        // The attack moves the parent RectTransform, not the card itself, and originalPos is the
        // spot Reset_Co returns it to.
        parent = transform.parent.GetComponent<RectTransform>();
        originalPos = parent.anchoredPosition;
    }

    public override Cards.CardData GetCardData()
    {
        return cardData;
    }

    /// <summary>
    /// Subscribes to phase changes before the delay, then waits 1000 ms. As async void it cannot be
    /// awaited by callers, and only Hero-type data registers, renames and initializes the slot.
    /// </summary>
    public override async void Initialize(Cards.CardData cardData)
    {
        TurnManager.Instance.OnPhaseChanged += ReduceDebuffIfContain;
        // Incoming data gets a fresh empty debuff list, so any debuffs it carried are dropped.
        cardData.cardDebuffList = new();
        this.cardData = cardData;

        await Task.Delay(1000);
        if (cardData.cardType == Cards.TypeOfCard.Hero)
        {
            if (cardData.isPlayer)
            {
                GameManager.Instance.playerCardManager.heroCards.Add(this);
            }
            else
            {
                GameManager.Instance.opponentCardManager.heroCards.Add(this);
            }

            name = cardData.isPlayer ? "HeroCard_Player_" + cardData.name : "HeroCard_Enemy_" + cardData.name;
            slot.Initialize();
        }
    }

    public override void ExecuteWhenGetDropped(bool fromPlayer)
    {
        return;
    }

    public override void AddDebuff(CardDebuff newDebuff)
    {
        cardData.cardDebuffList.Add(newDebuff);
    }

    public void GetHunted()
    {
        huntMarkCount += 1;
    }

    public async void Attack()
    {
        CardSprite cardSprite = slot.cardVisual.CardSprite();
        CardVisual cardVisual = slot.cardVisual;
        Vector3 cardVisualTransformPosition = cardVisual.transform.position;

        // Hunt marks debuff
        if (huntMarkCount > 0)
        {
            // TakeDamage adds its argument to health, so the count is negated: 2 marks take 2
            // health. If that kills the hero, no attack runs.
            await TakeDamage(-huntMarkCount);
            if (isDead)
                return;
        }

        // Check if the hero you attacking is knocked out
        if (!isDead)
            StartCoroutine(BeforeAttack());

        // Waits 0.25 s, enlarges and raises the sprite and hides the slot image. It then moves the
        // slot to (0, -230), drops 50 more, snaps to y 30 almost instantly and eases to -150.
        // Opponent cards mirror the y values.
        IEnumerator BeforeAttack()
        {
            yield return new WaitForSeconds(0.25f);

            cardVisualTransformPosition = new Vector3(cardVisualTransformPosition.x, cardVisualTransformPosition.y, -200);
            cardSprite.ChangeScale(1.25f, 0.6f, true, bounceBackEase);
            cardSprite.OverrideSorting(true);
            cardVisual.SetAsLastSibling();
            parent.transform.GetComponent<UnityEngine.UI.Image>().enabled = false;

            yield return new WaitForSeconds(0.2f);

            if (cardData.isPlayer)
            {
                parent.DOAnchorPos(new Vector2(0, -230), 0.5f).SetEase(bounceBackEase);
                yield return new WaitForSeconds(0.5f);
                // SetRelative makes this an offset, so from y -230 the slot ends at -280.
                parent.DOAnchorPosY(-50, 0.25f).SetRelative();
                yield return new WaitForSeconds(0.25f);
                cardVisual.ChangeFollowSpeed(cardFollowSpeed);
                parent.DOAnchorPosY(30f, 0.005f).SetEase(Ease.InExpo);

                yield return new WaitForSeconds(waitTime);
                parent.DOAnchorPosY(-150f, bounceBackTime).SetEase(bounceBackEase);
            }
            else
            {
                parent.DOAnchorPos(new Vector2(0, 230), 0.5f).SetEase(bounceBackEase);
                yield return new WaitForSeconds(0.5f);
                parent.DOAnchorPosY(50, 0.25f).SetRelative();
                yield return new WaitForSeconds(0.25f);
                slot.cardVisual.ChangeFollowSpeed(cardFollowSpeed);
                parent.DOAnchorPosY(-30f, 0.005f).SetEase(Ease.InExpo);

                yield return new WaitForSeconds(waitTime);
                parent.DOAnchorPosY(150f, bounceBackTime).SetEase(bounceBackEase);
            }
        }
    }

    /// <summary>
    /// The return tween takes 0.55 s, but 0.85 s passes before the slot selection toggles and both
    /// combat heroes are cleared, so the move finishes first.
    /// </summary>
    IEnumerator Reset_Co()
    {
        parent.DOAnchorPos(originalPos, 0.55f).SetEase(Ease.OutExpo);
        yield return new WaitForSeconds(0.5f);
        yield return new WaitForSeconds(0.35f);
        slot.Select_Or_Deselect_HeroCard();

        CombatManager.Instance.SetPlayerHeroCard(null);
        CombatManager.Instance.SetOpponentHeroCard(null);
    }

    public void Reset()
    {
        if (isDead)
        {
            return;
        }
        Debug.Log(name + " reset");
        slot.cardVisual.ChangeFollowSpeed(15);
        slot.cardVisual.CardSprite().ChangeScale(1f, 0.5f, true, Ease.OutExpo);
        slot.cardVisual.CardSprite().OverrideSorting(false);
        StartCoroutine(Reset_Co());
    }

    async void HandleEventsInSpellPhase()
    {
        if (!TurnManager.Instance.IsMyTurn()) return;

        // Target choosing comes before the ownership check, so while a skill awaits a target even
        // an opponent hero can be picked.
        if (SkillPopupCanvas.Instance.canChooseTarget)
        {
            SkillPopupCanvas.Instance.ChooseTarget(this); // Case opponent might use effect
            return;
        }
        // Past this point, only the player's own current combat hero can start a skill, and only
        // in the SpellCard phase, with a skill available, free of debuffs and passing its own
        // condition.
        if (!cardData.isPlayer) return;

        if (CombatManager.Instance.GetPlayerHeroCard() != this) return;

        if (TurnManager.Instance.currentPhase != Phase.SpellCard) return;

        if (CardHolderManager.Instance.CanUseMainSkill() || CardHolderManager.Instance.CanUseSubSkill())
        {
            if (FreeFromDebuff() == false)
                return;

            if (PassCondition() == false) // <= Condition to active ability like maribelle`s
                return;

            AnimateCardWhenStartChoosingTarget();

            // Heroes implementing ITarget pick a target themselves; others open the normal skill
            // popup.
            if (this is ITarget heroCard)
                heroCard.StartChoosingTarget();
            else
                SkillPopupCanvas.Instance.ShowNormal(this);
        }
    }

    async void HandleEventsInPreCombatPhase()
    {
        if (isDead)
        {
            NotificationText.Instance.ShowNormal(new Notification() { description = "This hero is dead" });
            return;
        }

        if (!TurnManager.Instance.IsMyTurn()) return;

        if (TurnManager.Instance.currentPhase != Phase.PreCombat) return;

        if (!CardIsPlayable()) return;

        // Selection toggles, and the phase requirement follows the resulting combat state: it is
        // completed when selected and undone when deselected.
        slot.Select_Or_Deselect_HeroCard();
        TurnManager.Instance.PassOpponentSelectedHeroCardData(cardData);

        if (slot.GetCombatState() == true)
        {
            TurnManager.Instance.phaseTransitionController.CompletePhaseRequirements(Phase.PreCombat, "Choose 1 alive hero for combat");
        }
        else
        {
            TurnManager.Instance.phaseTransitionController.UndoCompletePhaseRequirements();
        }
    }

    public virtual async Task TakeDamage(int damage)
    {
        cardData.health += damage;
        slot.cardVisual.CardSprite().Hero_OnTakeDamage(cardData.health);

        // isDead is set only after the 1000 ms delay and Die finish, so it stays false in the
        // meantime.
        if (cardData.health <= 0)
        {
            await Task.Delay(1000);
            await Die();

            isDead = true;
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        pointerDownTime = Time.time;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        pointerUpTime = Time.time;
        // Taps of up to 0.25 s run both handlers, each filtering by phase; holds between 0.5 and 1
        // s show details; a 0.3 s or 1.2 s press does nothing.
        if (pointerUpTime - pointerDownTime <= 0.25f)
        {
            HandleEventsInPreCombatPhase();
            HandleEventsInSpellPhase();
        }
        else if (pointerUpTime - pointerDownTime > 0.5f && pointerUpTime - pointerDownTime < 1f)
        {
            CardDetail.Instance.Show(this);
        }
    }
}
