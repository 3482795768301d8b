/*
 * Spell card that trades 5 of the player's health for attack power that grows with the number of
 * Demon heroes on both sides. PassCondition requires more than 5 health and a Demon in-combat
 * hero. PerformEffect flips the card on the server, runs the base effect, starts the health and
 * power changes and passes the turn.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

public class HoaHuyetTran : SpellCard
{
    public override bool PassCondition()
    {
        // Exactly 5 health is refused, so 6 is the lowest health at which the card can be played,
        // and paying 5 leaves 1.
        if (HealthManager.Instance.playerHealth.health <= 5)
        {
            NotificationText.Instance.ShowNormal(new Notification
            {
                description = "Must have more than 5 health points"
            });
            return false;
        }

        if (!CombatManager.Instance.GetPlayerHeroCard().GetCardData().trait.Contains(Cards.Trait.Demon))
        {
            NotificationText.Instance.ShowNormal(new Notification
            {
                description = "Your in-combat hero must have Demon trait"
            });
            return false;
        }
        return true;
    }

    public override async Task PerformEffect()
    {
        if(!CanPerform()) return;
        
        await NakamaServer.Instance.ServerRPC_FlipCard(cardData);
        await base.PerformEffect();
        // Both calls are async void, so their RPCs are started but not awaited before the turn is
        // passed.
        MinusHealth();
        GainAttackPowerBaseOnDemonCards();
        TurnManager.Instance.PassTurnAutomatically();
    }

    private async void MinusHealth()
    {
        ChangedHealthValue value = new ChangedHealthValue
        {
            playersHealth = -5,
            opponentsHealth = 0,
        };

        await NakamaServer.Instance.ServerRPC_ChangeHealth(value);
    }

    private async void GainAttackPowerBaseOnDemonCards()
    {
        Debug.Log("gain attack power base oin demon");
        int demonCardsCount = 0;
        int additionalPower = 0;
        foreach (HeroCard playerHeroCards in GameManager.Instance.playerCardManager.heroCards)
        {
            if (playerHeroCards.GetCardData().trait.Contains(Cards.Trait.Demon))
            {
                demonCardsCount += 1;
            }
        }

        foreach (HeroCard opponentHeroCards in GameManager.Instance.opponentCardManager.heroCards)
        {
            if (opponentHeroCards.GetCardData().trait.Contains(Cards.Trait.Demon))
            {
                demonCardsCount += 1;
            }
        }

        // Example: two Demon heroes on the player's side and one on the opponent's give a count of
        // 3, so the power gain is 5 + 3 * 2 = 11.
        additionalPower = 5 + demonCardsCount * 2;
        
        ChangedPowerValue value = new ChangedPowerValue
        {
            changedPlayerPowerValue = additionalPower,
            changedOpponentPowerValue = 0,
        };

        await NakamaServer.Instance.ServerRPC_ChangeAttackNumber(value);
    }
}
