/*
 * Spell card with no play condition. Its effect marks the player's health as protected locally,
 * sends the same flag to the server and passes the turn.
 */
using System.Threading.Tasks;
using UnityEngine;

public class SonDaNhanCreatedCard : SpellCard
{
    
    public override bool PassCondition()
    {
        return true;
    }


    public override async Task PerformEffect()
    {
        if(!CanPerform()) return;
        
        await base.PerformEffect();
        
        CreateProtectionField();
        TurnManager.Instance.PassTurnAutomatically();
    }

    private async void CreateProtectionField()
    {
        HealthManager.Instance.playerHealth.isProtected = true;
        await NakamaServer.Instance.ServerRPC_SetProtect(true);
        
    }
    
}
