/*
 * Spell card that, after the base effect, sends the server a debuff that disables the use of spell
 * cards.
 */
using System.Threading.Tasks;

public class TranPhapTran : SpellCard
{
    public override bool PassCondition()
    {
        return true;
    }

    public override async Task PerformEffect()
    {
        if(!CanPerform()) return;
        
        await base.PerformEffect();
        // The debuff lasts two turns, through turnRemaining, and starts with free set to false.
        CardDebuff cardDebuff = new CardDebuff
        {
            conditionName = "Disables from using Spell Cards",
            turnRemaining = 2,
            free = false
        };
        await NakamaServer.Instance.ServerRPC_AddDisableConditionForSpellCards(cardDebuff);
    }
    
}
