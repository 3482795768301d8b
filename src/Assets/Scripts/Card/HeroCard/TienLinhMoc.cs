/*
 * Hero card with two skills, chosen through CardHolderManager. The main skill heals the player by
 * 10, and the sub-skill clears debuffs from the player's non-Demon heroes. Either way, the turn is
 * passed afterwards.
 */
using System.Threading.Tasks;

public class TienLinhMoc : HeroCard
{
    public override bool PassCondition()
    {
        return true;
    }

    public override async Task PerformEffect()
    {
        if(!CanPerform()) return;
        
        await base.PerformEffect();
        if (CardHolderManager.Instance.CanUseMainSkill())
        {
            HealPlayer10();
        }
        else if (CardHolderManager.Instance.CanUseSubSkill())
        {
            CleanseDebuff();
        }
        
        TurnManager.Instance.PassTurnAutomatically();
    }

    private async void HealPlayer10()
    {
        // Defense is set locally first; then ServerRPC_SetCombatState(false) is sent, and only
        // after that the +10 health change.
        CombatManager.Instance.SetDefenseState();
        ChangedHealthValue value = new ChangedHealthValue
        {
            playersHealth = 10,
            opponentsHealth = 0,
        };
        await NakamaServer.Instance.ServerRPC_SetCombatState(false);
        await NakamaServer.Instance.ServerRPC_ChangeHealth(value);
    }

    private void CleanseDebuff()
    {
        foreach (HeroCard c in GameManager.Instance.playerCardManager.heroCards)
        {
            // Heroes with the Demon trait keep their debuffs.
            if (!c.GetCardData().trait.Contains(Cards.Trait.Demon))
            {
                c.GetCardData().cardDebuffList.Clear();
            }
        }
    }

    public override void GetTargeted(Card source)
    {
    }

    public override async Task Die()
    {
        await base.Die();
        return;
    }
}
