/*
 * Hero card that damages another allied hero and then raises the player's attack number. The
 * target is picked through the skill popup, and each valid choice replaces the previous one in a
 * one-slot list. PerformEffect reads that slot, so a target must be chosen before it runs. A Demon
 * target gives +8 power, any other +4. A KhuongLangThan target with virtual health loses one
 * virtual point instead of taking real damage.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cards;
using UnityEngine;

public class NgoCong : HeroCard, ITarget
{
    public List<Card> target { get; set; }

    void Start()
    {
        // Holds at most the single chosen target.
        target = new List<Card>(1);
    }

    public override bool PassCondition()
    {
        // Needs at least one other allied hero besides this card, so with one hero on the player's
        // side the skill is unavailable.
        if (GameManager.Instance.playerCardManager.heroCards.Count <= 1) return false;
        return true;
    }

    public void StartChoosingTarget()
    {
        Debug.Log("Start choosing target");
        SkillPopupCanvas.Instance.ShowForChoosingTarget(this);
    }

    public async Task ChooseTarget(Card card)
    {
        if (!IsTargetValid(card))
        {
            NotificationText.Instance.ShowNormal(new Notification { description = "Target must be other allied hero" });
            return;
        }

        // Clearing first keeps the list at one entry, the latest valid choice.
        target.Clear();
        target.Add(card);
    }

    public bool IsTargetValid(Card card)
    {
        // Rejects non-hero cards, this card itself, and cards not owned by the player.
        if (card is not HeroCard || card == this || !card.GetCardData().isPlayer)
        {
            return false;
        }

        if (target.Count != 0)
        {
            // Validation also moves the highlight: the old target's glow is hidden before the new
            // target is displayed.
            target[0].slot.cardVisual.CardSprite().HideGlow();
        }

        SkillPopupCanvas.Instance.DisplayTarget(card);

        return true;
    }

    public override void GetTargeted(Card source)
    {
    }

    public override async Task Die()
    {
        await base.Die();
    }

    public override async Task PerformEffect()
    {
        if (!CanPerform()) return;
        
        await base.PerformEffect();
        await DealDamageToOneAlliedHero();
        await IncreaseAttackPower();
        TurnManager.Instance.PassTurnAutomatically();
    }

    private async Task DealDamageToOneAlliedHero()
    {
        // Assumes ChooseTarget has stored a target.
        HeroCard heroCardTarget = (HeroCard)target[0];
        KhuongLangThan khuongLangThan = heroCardTarget as KhuongLangThan;
        if (khuongLangThan != null && khuongLangThan.virtualHealth >= 1)
        {
            // Not awaited, and synced as a sub-text change instead of through the damage RPC.
            khuongLangThan.TakeDamageOnVirtualHealth();
        }
        else
        {
            // The -1 is passed as given to TakeDamage, and the hit is then sent to the server so
            // the other client applies it.
            await heroCardTarget.TakeDamage(-1);
            await NakamaServer.Instance.ServerRPC_CardTakeDamage(heroCardTarget.cardData);
        }
    }

    private async Task IncreaseAttackPower()
    {
        ChangedPowerValue changedPowerValue = IncreasePower();
        await NakamaServer.Instance.ServerRPC_ChangeAttackNumber(changedPowerValue);
    }

    private ChangedPowerValue IncreasePower()
    {
        ChangedPowerValue changedPowerValue;
        // Trait of the damaged target decides the bonus.
        if (target[0].GetCardData().trait.Contains(Trait.Demon))
        {
            changedPowerValue = new ChangedPowerValue
            {
                changedPlayerPowerValue = 8,
                changedOpponentPowerValue = 0
            };
        }
        else
        {
            changedPowerValue = new ChangedPowerValue
            {
                changedPlayerPowerValue = 4,
                changedOpponentPowerValue = 0
            };
        }

        return changedPowerValue;
    }
}
