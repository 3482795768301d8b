/*
 * A hero card with two skills, picked by what CardHolderManager allows. The main skill arms a
 * five-round counter. The phase handler subscribed in Start then spends one round at each
 * CombatCalculation phase, sending the server power changes that bring both sides to 1. The sub
 * skill counts Fire heroes on both sides, scales the count by DuongThienDieu's multiplier when
 * that card has triggered a second time, and kills that many cards from the front of the
 * opponent's hand. After either skill the turn passes automatically.
 */
using System.Threading.Tasks;
using Cards;
using UnityEngine;

public class ChauPhongMa : HeroCard
{
    public bool isTriggered;
    public int roundsRemaining;

    private void Start()
    {
        TurnManager.Instance.OnPhaseChanged += ReduceAttackPowerTo1;
    }

    private void OnDestroy()
    {
        // Unsubscribes the handler registered in Start so the phase event stops calling into this
        // destroyed card.
        TurnManager.Instance.OnPhaseChanged -= ReduceAttackPowerTo1;
    }

    private async void ReduceAttackPowerTo1(Phase phase)
    {
        // Zero means the effect is inactive. Only the main skill sets it above zero, so after it
        // sets 5, exactly five CombatCalculation phases send a change.
        if (roundsRemaining == 0) return;
        if (phase != Phase.CombatCalculation) return;
        
        roundsRemaining--;
        // Each change is 1 minus the current power. For example, player power 7 gives -6 and
        // opponent power 1 gives 0.
        ChangedPowerValue changedPowerValue = new ChangedPowerValue()
        {
            changedPlayerPowerValue = 1 - CombatManager.Instance.playerPower.Power(),
            changedOpponentPowerValue = 1 - CombatManager.Instance.opponentPower.Power()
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
        if (!CanPerform()) return;
        
        await base.PerformEffect();

        // The main skill is checked first. The sub skill runs only when the main skill is
        // unavailable.
        if (CardHolderManager.Instance.CanUseMainSkill())
        {
            ReduceAttackPowerForBothSidesFor5Rounds();
        }
        else if (CardHolderManager.Instance.CanUseSubSkill())
        {
            await DestroyOpponentCardsInHand();
        }
        TurnManager.Instance.PassTurnAutomatically();

    }

    private void ReduceAttackPowerForBothSidesFor5Rounds()
    {
        isTriggered = true;
        roundsRemaining = 5;
    }

    private async Task DestroyOpponentCardsInHand()
    {
        int fireMult = 1;
        int cardBurnCount = 0;
        int fireAlliedHeroCardCount = 0;
        int fireOpponentHeroCardCount = 0;
        
        foreach (HeroCard heroCard in GameManager.Instance.playerCardManager.heroCards)
        {
            if (heroCard.cardData.element == Element.Fire)
            {
                fireAlliedHeroCardCount += 1;
            }
        }

        foreach (HeroCard heroCard in GameManager.Instance.opponentCardManager.heroCards)
        {
            if (heroCard.cardData.element == Element.Fire)
            {
                fireOpponentHeroCardCount += 1;
            }
        }

        // Finds DuongThienDieu among the player's heroes by card name. When none is found,
        // fireMult stays 1.
        DuongThienDieu duongThienDieu =
            (DuongThienDieu)GameManager.Instance.playerCardManager.heroCards.Find(t =>
                t.cardData.name == nameof(DuongThienDieu));
        if (duongThienDieu != null && duongThienDieu.isTriggeredSecondTime)
        {
            fireMult = duongThienDieu.fireHeroPowerMultiplier;
        }
        
        // For example, 2 allied Fire heroes plus 1 opponent Fire hero with a multiplier of 2 gives
        // 6 cards to burn.
        cardBurnCount = (fireAlliedHeroCardCount + fireOpponentHeroCardCount) * fireMult;
        Debug.Log("Number of fire card " + cardBurnCount, gameObject);
        
        // Every pass reads the hand's first child. The loop ends after cardBurnCount kills, or as
        // soon as that first child is not tagged Slot.
        for (int i = 0; i < cardBurnCount && CardHolderManager.Instance.opponentHand.transform.GetChild(0).CompareTag("Slot"); i++)
        {
            Card card = CardHolderManager.Instance.opponentHand.transform.GetChild(0).GetChild(0)
                .GetComponent<Card>();
            // Each card is killed locally and then reported to the server, one card at a time.
            await card.Die();
            await NakamaServer.Instance.ServerRPC_CardDie(card.cardData);
        }
    }
}
