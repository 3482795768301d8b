/*
 * Hero card whose effect sets roundsRemaining to 5. A handler subscribed in Start to
 * OnPhaseChanged counts down on each CombatCalculation phase where the player is not defending and
 * sends the new count to the server. The same handler adds 3 to the player's power when the
 * in-combat hero has the Fairy trait.
 */
using System.Threading.Tasks;
using UnityEngine;

public class TayNamThanHau : HeroCard
{
    public int roundsRemaining = 0;
    public bool isTriggered = false;

    private void Start()
    {
        TurnManager.Instance.OnPhaseChanged += IncreaseAttackPowerByThreeForFairyHero;
    }

    private async void IncreaseAttackPowerByThreeForFairyHero(Phase phase)
    {
        if (roundsRemaining == 0) return;
        
        if (phase != Phase.CombatCalculation) return;
        
        if (CombatManager.Instance.playerState == CombatManager.State.Defense) return;
        // The count drops even when the Fairy check below fails. For example, a non-Fairy attack
        // round takes it from 5 to 4 and adds no power.
        roundsRemaining -= 1;
        slot.cardVisual.CardSprite().ShowSubText(roundsRemaining);
        await NakamaServer.Instance.ServerRPC_CardChangeSubText(cardData, roundsRemaining);
        if(!CombatManager.Instance.GetPlayerHeroCard().cardData.trait.Contains(Cards.Trait.Fairy)) return;

        ChangedPowerValue changedPowerValue = new ChangedPowerValue
        {
            changedPlayerPowerValue = 3,
            changedOpponentPowerValue = 0
        };

        await NakamaServer.Instance.ServerRPC_ChangeAttackNumber(changedPowerValue);
        
    }

    public override bool PassCondition()
    {
        return true;
    }

    public override void GetTargeted(Card source)
    {
    }

    public override Task Die()
    {
        return base.Die();
    }

    public override async Task PerformEffect()
    {
        if(!CanPerform()) return;
        
        await base.PerformEffect();
        IncreaseDamage();
        TurnManager.Instance.PassTurnAutomatically();
    }

    private void IncreaseDamage()
    {
        roundsRemaining = 5;
    }
}
