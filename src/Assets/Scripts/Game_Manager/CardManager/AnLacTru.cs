/*
 * Hero card whose effect runs the base effect, then stuns the opponent's hero card currently in
 * combat, and only after that passes the turn automatically. The stun is a non-free "stunned"
 * debuff with four turns remaining.
 */
using System.Threading.Tasks;

public class AnLacTru : HeroCard
{
    public override bool PassCondition()
    {
        return true;
    }

    public override async Task PerformEffect()
    {
        if (!CanPerform()) return;
        
        await base.PerformEffect();
        await StunInCombatOpponentHeroCardFor3Rounds();
        TurnManager.Instance.PassTurnAutomatically();
    }

    private async Task StunInCombatOpponentHeroCardFor3Rounds()
    {
        CardDebuff stunDebuff = new CardDebuff()
            { conditionName = "stunned", free = false, turnRemaining = 4 };
        // The debuff goes on the local copy first, then is sent with the opponent card's name so
        // the other client can attach the same debuff.
        CombatManager.Instance.GetOpponentHeroCard().GetCardData().cardDebuffList.Add(stunDebuff);
        await NakamaServer.Instance.ServerRPC_AddDebuffToOpponentHeroCard(
            new NakamaServer.Debuff
            { cardName = CombatManager.Instance.GetOpponentHeroCard().name, debuff = stunDebuff });
    }

    public override void GetTargeted(Card source)
    {
    }

    public override async Task Die()
    {
        await base.Die();
    }
}
