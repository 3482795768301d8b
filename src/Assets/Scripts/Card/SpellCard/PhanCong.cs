/*
 * Spell card that cannot be played in the attack state. It shows itself in the skill popup for two
 * seconds, adds 5 to the player's power and then passes the turn.
 */
using System.Threading.Tasks;

public class PhanCong : SpellCard
{
    public override bool PassCondition()
    {
        if (CombatManager.Instance.GetState() == CombatManager.State.Attack)
        {
            NotificationText.Instance.ShowNormal(new Notification
            {
                description = "Must be in defense state"
            });
            return false;
        }
        return true;
    }

    public override async Task PerformEffect()
    {
        if(!CanPerform()) return;
        
        await base.PerformEffect();
        AnimateCardWhenStartChoosingTarget();
        SkillPopupCanvas.Instance.ShowNormal(this);
        
        ChangedPowerValue value = new ChangedPowerValue
        {
            changedPlayerPowerValue = 5,
            changedOpponentPowerValue = 0
        };
        
        // The 2000 ms wait keeps the popup on screen. The power RPC is sent only after the popup
        // hides and the card animates back.
        await Task.Delay(2000);
        SkillPopupCanvas.Instance.Hide();
        AnimateCardWhenStopChoosingTarget();
        await NakamaServer.Instance.ServerRPC_ChangeAttackNumber(value);
        
        TurnManager.Instance.PassTurnAutomatically();
    }
}
