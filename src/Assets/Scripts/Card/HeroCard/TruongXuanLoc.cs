/*
 * Hero card with no play condition. After CanPerform and the base effect, it awaits
 * ServerRPC_AddRegen and then passes the turn.
 */
using System.Threading.Tasks;

public class TruongXuanLoc : HeroCard
{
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
        await NakamaServer.Instance.ServerRPC_AddRegen();
        TurnManager.Instance.PassTurnAutomatically();
    }
    
    
}
