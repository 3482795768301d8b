/*
 * Hero card whose main skill kills a chosen opponent hero that is not in combat.
 * StartChoosingTarget opens the skill popup in targeting mode, and ChooseTarget stores a card that
 * passes IsTargetValid as the single entry of target. PerformEffect runs the base effect, and when
 * the main skill is usable KillNonCombatOpponentHeroCard reads target[0], so a target must already
 * be chosen.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Random = UnityEngine.Random;

public class SongHaiNgu : HeroCard, ITarget
{
    public List<Card> target { get; set; }

    private void Start()
    {
        // Capacity 1, because ChooseTarget clears the list before adding, so it never holds more
        // than the one chosen card.
        target = new List<Card>(1);
    }
    public override bool PassCondition()
    {
        // A count of 0 or 1 fails, so the opponent needs at least two heroes before this card can
        // be played.
        if (GameManager.Instance.opponentCardManager.heroCards.Count <= 1)
        {
            NotificationText.Instance.ShowNormal(new Notification
            {
                description = "Opponent must have non-combat heroes"
            });
            return false;
        }
        return true;
    }

    public void StartChoosingTarget()
    {
        Debug.Log("start choosing target");
        SkillPopupCanvas.Instance.ShowForChoosingTarget(this);
    }

    public async Task ChooseTarget(Card card)
    {
        if (!IsTargetValid(card))
        {
            NotificationText.Instance.ShowNormal(new Notification
            {
                description = "Target must be opponent non-combat hero"
            });
            return;
        }
        Debug.Log("chose target");
        target.Clear();
        target.Add((HeroCard) card);
        
    }

    public bool IsTargetValid(Card card)
    {
        if (!(card is HeroCard) || card.GetCardData().isPlayer || card == CombatManager.Instance.GetOpponentHeroCard() || card.isDead)
        {
            return false;
        }
        // Validation also changes visuals: the glow on the previously stored target is hidden, and
        // a valid card is then displayed in the popup.
        if (target.Count != 0)
        {
            target[0].slot.cardVisual.CardSprite().HideGlow();
        }

        SkillPopupCanvas.Instance.DisplayTarget(card);

        return true;
        
    }

    public override async Task PerformEffect()
    {
        if(!CanPerform()) return;
        
        await base.PerformEffect();

        if (CardHolderManager.Instance.CanUseMainSkill())
        {
            KillNonCombatOpponentHeroCard();
        }
        else if (CardHolderManager.Instance.CanUseSubSkill())
        {
            
        }
    }

    private async void KillNonCombatOpponentHeroCard()
    {
        if (GameManager.Instance.opponentCardManager.heroCards.Count <= 1)
        {
            return;
        }
        // The card dies locally first, then the server is told, then the turn passes. This method
        // is async void, so PerformEffect does not wait for it.
        await target[0].Die();
        await NakamaServer.Instance.ServerRPC_CardDie(target[0].GetCardData());
        TurnManager.Instance.PassTurnAutomatically();
    }

    public override void GetTargeted(Card source)
    {
    }

    public override async Task Die()
    {
        await base.Die();
        return;
    }
}
