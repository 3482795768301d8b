/*
 * A hero card whose effect borrows another hero's skill. PassCondition lets it be played only when
 * at least one side holds two or more heroes. The player picks a target through SkillPopupCanvas;
 * ChooseTarget validates it with IsTargetValid, which also moves the highlight, and stores it as
 * the single entry in target. PerformEffect then sets the target's isPlayer flag and either opens
 * target choosing for that card for three seconds or runs its effect directly.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class CamLacTienNgu : HeroCard, ITarget
{
    public List<Card> target { get; set; }

    private void Start()
    {
        // Holds at most one card, because ChooseTarget clears the list before adding. CopyAbility
        // reads target[0], so a target must be chosen before PerformEffect runs.
        target = new List<Card>(1);
    }

    public override bool PassCondition()
    {
        // Blocked only when both sides have one hero or none. For example, 1 and 1 is refused,
        // while 2 and 0 passes.
        if (GameManager.Instance.playerCardManager.heroCards.Count <= 1 &&
            GameManager.Instance.opponentCardManager.heroCards.Count <= 1)
        {
            NotificationText.Instance.ShowNormal(new Notification { description = "Must have non-combat hero" });
            return false;
        }

        return true;
    }

    public void StartChoosingTarget()
    {
        Debug.Log("cam lac tien ngu start choosing");
        SkillPopupCanvas.Instance.canChooseTarget = true;
        SkillPopupCanvas.Instance.ShowForChoosingTarget(this);
    }

    public async Task ChooseTarget(Card card)
    {
        if (!IsTargetValid(card))
        {
            NotificationText.Instance.ShowNormal(new Notification { description = "Target must be a non-combat hero" });
            return;
        }

        target.Clear();
        target.Add(card);

        Debug.Log("target is " + target[0].name);
    }

    public bool IsTargetValid(Card card)
    {
        // Rejects non-heroes, dead heroes and both heroes currently fighting in CombatManager.
        if (card is not HeroCard
            || card == CombatManager.Instance.GetOpponentHeroCard()
            || card == CombatManager.Instance.GetPlayerHeroCard()
            || card.isDead)
        {
            return false;
        }

        // Removes the glow from the previously chosen card before the new one is displayed, so
        // only one card stays highlighted.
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
        await CopyAbility();
    }

    private async Task CopyAbility()
    {
        HeroCard copiedCard = (HeroCard)target[0];
        // The non-targeting branch sets this flag back to false after a one-second wait. The
        // targeting branch leaves it set.
        copiedCard.cardData.isPlayer = true;
        if (copiedCard is ITarget)
        {
            SkillPopupCanvas.Instance.canChooseTarget = true;
            SkillPopupCanvas.Instance.ShowForChoosingTarget(copiedCard);
            // Gives the player a fixed three-second window to pick the copied card's target before
            // the choosing animation ends.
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

    public override void GetTargeted(Card source)
    {
    }
}
