/*
 * Spell card that kills the opponent's in-combat hero locally, reports the death to the server and
 * then passes the turn.
 */
using System.Threading.Tasks;
using EditorAttributes;
using UnityEngine;

public class TangMocThuong : SpellCard
{
    /// <summary>
    /// These Void fields hold no data; they exist so the ButtonField attribute draws inspector
    /// buttons that call the named methods.
    /// </summary>
    [field: SerializeField]
    [ButtonField("AddDebuff", "", 18f)]
    private Void add;

    [field: SerializeField] [ButtonField("Decrement", "", 18f)] 
    private Void decrement;

    [field: SerializeField] 
    [ButtonField("FreeFromDebuff", "", 18f)] 
    private Void pass;
    
    public override bool PassCondition()
    {
        return true;
    }

    public override async Task PerformEffect()
    {
        if(!CanPerform()) return;
        
        await base.PerformEffect();
        HeroCard opponentInCombatHeroCard = CombatManager.Instance.GetOpponentHeroCard();
        await opponentInCombatHeroCard.Die();
        await NakamaServer.Instance.ServerRPC_CardDie(opponentInCombatHeroCard.GetCardData());
        TurnManager.Instance.PassTurnAutomatically();
    }
}
