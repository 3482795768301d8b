/*
 * Spell card that gives the player a protection field. It dies at the first Draw phase after being
 * used, or when its three-round countdown runs out. Initialize sets the countdown and subscribes
 * to OnPhaseChanged, so counting starts only after it runs.
 */
using System.Threading.Tasks;

public class NguuGiacVuongCreatedCard : SpellCard
{
    public int remainingRounds = 0;

    public bool used = false;

    public override void Initialize(Cards.CardData cardData)
    {
        base.Initialize(cardData);
        remainingRounds = 3;

        TurnManager.Instance.OnPhaseChanged += ReduceRemainingRoundToLive;
    }

    private async void ReduceRemainingRoundToLive(Phase phase)
    {
        if (phase != Phase.Draw) return;
        
        // Starting from 3, successive Draw phases bring it to 2, then 1, then 0, and the card dies
        // at 0.
        remainingRounds--;

        if (remainingRounds <= 0)
        {
            await Die();
        }
    
        if(used)
        {
            await Die();
        }
    }

    public override bool PassCondition()
    {
        return true;
    }

    public override async Task PerformEffect()
    {
        
        if(!CanPerform()) return;
        
        await base.PerformEffect();
        used = true;
        CreateProtectionField();
        TurnManager.Instance.PassTurnAutomatically();
    }

    private async  void CreateProtectionField()
    {
        HealthManager.Instance.playerHealth.isProtected = true;
        await NakamaServer.Instance.ServerRPC_SetProtect(true);
    }
}
