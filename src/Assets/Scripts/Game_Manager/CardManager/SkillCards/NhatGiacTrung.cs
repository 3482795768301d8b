/*
 * A hero card that reuses the skill of a dead hero. PassCondition requires the player's health to
 * be above 5. IsTargetValid accepts only dead HeroCards and shows the error notice itself, so
 * ChooseTarget returns quietly. Once a target is stored, PerformEffect runs the same copy flow as
 * CamLacTienNgu: it sets isPlayer and either opens target choosing for three seconds or runs the
 * effect and clears the flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cards;
using UnityEngine;

public class NhatGiacTrung : HeroCard, ITarget
{
    public List<Card> target { get; set; }

    private void Start()
    {
        target = new List<Card>(1);
    }

    public override bool PassCondition()
    {
        // For example, health 5 blocks the card and health 6 allows it.
        if (HealthManager.Instance.GetPlayersHealth() <= 5) return false;
        return true;
    }

    public override void GetTargeted(Card source)
    {
    }

    public void StartChoosingTarget()
    {
        SkillPopupCanvas.Instance.ShowForChoosingTarget(this);
    }

    public async Task ChooseTarget(Card card)
    {
        if (!IsTargetValid(card))
        {
            return;
        }

        target.Clear();
        target.Add(card);
    }

    public bool IsTargetValid(Card card)
    {
        // The pattern variable hero lets the dead check read isDead without a second cast.
        if (card is not HeroCard hero || !hero.isDead)
        {
            NotificationText.Instance.ShowNormal(new Notification { description = "Target must be dead hero" });
            return false;
        }

        if (target.Count != 0)
        {
            target[0].slot.cardVisual.CardSprite().HideGlow();
        }

        SkillPopupCanvas.Instance.DisplayTarget(card);

        return true;
    }

    public override async Task PerformEffect()
    {
        if (!CanPerform()) return;
        
        await base.PerformEffect();
        await CopyAbilityFromDeadHero();
    }

    private async Task CopyAbilityFromDeadHero()
    {
        HeroCard copiedCard = (HeroCard)target[0];
        // The flag is reset to false only in the non-targeting branch, after a one-second delay.
        copiedCard.cardData.isPlayer = true;
        if (copiedCard is ITarget)
        {
            SkillPopupCanvas.Instance.canChooseTarget = true;
            SkillPopupCanvas.Instance.ShowForChoosingTarget(copiedCard);
            await Task.Delay(3000);
            AnimateCardWhenStopChoosingTarget();
        }
        else
        {
            await copiedCard.PerformEffect();
            await Task.Delay(1000);
            copiedCard.cardData.isPlayer = false;
        }
    }
}
