/*
 * Implements a spell that adds a change equal to the player's current attack power, raising it to
 * double the current value. The opponent's power is left unchanged.
 */
using System.Threading.Tasks;

public class SongLoiKiem : SpellCard
{
    public override bool PassCondition()
    {
        return true;
    }

    public override async Task PerformEffect()
    {
        if(!CanPerform()) return;
        
        
        // The card is flipped on the server before the base effect runs.
        await NakamaServer.Instance.ServerRPC_FlipCard(cardData);
        await base.PerformEffect();
        //double the player hero's attack power this round.
        int gain =  CombatManager.Instance.playerPower.Power();

        ChangedPowerValue value = new ChangedPowerValue
        {
            changedPlayerPowerValue = gain,
            changedOpponentPowerValue = 0
        };
        AnimateCardWhenStopChoosingTarget();
        // For example, with power 5 the change sent is +5 for the player and 0 for the opponent.
        await NakamaServer.Instance.ServerRPC_ChangeAttackNumber(value);
        TurnManager.Instance.PassTurnAutomatically();
    }
}
