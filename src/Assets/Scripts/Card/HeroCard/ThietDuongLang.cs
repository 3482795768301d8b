/*
 * Hero card that stores attack power while the player defends and spends it on the next combat
 * calculation where the player is not defending. PerformEffect arms it by zeroing attackPower and
 * setting isTriggered. Start subscribes two OnPhaseChanged handlers that act only on
 * CombatCalculation, and their opposite state checks mean only one of them acts on any one phase
 * change.
 */
using System.Threading.Tasks;
using UnityEngine;

public class ThietDuongLang : HeroCard
{
    public int attackPower = 0;
    public bool isTriggered = false;

    private void Start()
    {
        TurnManager.Instance.OnPhaseChanged += IncreaseAndStoreAttackPowerByTwoIfDefending;
        TurnManager.Instance.OnPhaseChanged += UnleashPower;
    }

    private void IncreaseAndStoreAttackPowerByTwoIfDefending(Phase phase)
    {
        if (!isTriggered) return;
        
        if(CombatManager.Instance.GetState() != CombatManager.State.Defense) return;
        
        // This caps the store at 6: it goes 0, 2, 4, 6, and later defending rounds add nothing.
        if (attackPower + 2 > 6) return;
        
        if (phase != Phase.CombatCalculation) return;


        attackPower += 2;
        Debug.Log("Stored attack power" + attackPower);
    }
    
    private async void UnleashPower(Phase phase)
    {
        if (!isTriggered) return;

        if (CombatManager.Instance.GetState() == CombatManager.State.Defense) return;

        if (phase != Phase.CombatCalculation) return;
        
        ChangedPowerValue changedPowerValue = new ChangedPowerValue
        {
            changedPlayerPowerValue = attackPower,
            changedOpponentPowerValue = 0
        };

        await NakamaServer.Instance.ServerRPC_ChangeAttackNumber(changedPowerValue);

        // Resetting both fields disarms the card after one release, so a stored 6 is added only
        // once. A release with nothing stored sends 0.
        attackPower = 0;
        isTriggered = false;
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
        attackPower = 0;
        isTriggered = true;
    }
}
