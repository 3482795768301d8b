/*
 * Hero card whose main skill adds the player's current power to the attack number, and whose sub
 * skill adds one point of virtual health. Virtual health is a buffer shown and synced as the
 * card's sub text. NgoCong spends one point of it through TakeDamageOnVirtualHealth instead of
 * dealing real damage.
 */
using System.Threading.Tasks;
using Cards;
using EditorAttributes;
using UnityEngine;

public class KhuongLangThan : HeroCard
{
    /// <summary>
    /// Extra life points; each one lets this card absorb one hit from NgoCong in place of real
    /// damage.
    /// </summary>
    public int virtualHealth;
    [SerializeField, ButtonField(nameof(GainAttackPower), "", 18f)]
    private Void gain;
    
    public override bool PassCondition()
    {
        return true;
    }

    public override async Task PerformEffect()
    {
        if (!CanPerform()) return;
        
        await base.PerformEffect();
        if (CardHolderManager.Instance.CanUseMainSkill())
        {
            // Both skill helpers are async void and are not awaited, so the turn can pass before
            // their server calls finish.
            GainAttackPower();
        }
        else if (CardHolderManager.Instance.CanUseSubSkill())
        {
            EnhanceOneLifePoint();
        }
        
        TurnManager.Instance.PassTurnAutomatically();
    }

    private async void GainAttackPower()
    {
        // The added amount equals whatever playerPower.Power() returns now, so a power of 5 sends
        // +5.
        int additionalPower = CombatManager.Instance.playerPower.Power();
        
        ChangedPowerValue changedPowerValue = new ChangedPowerValue
        {
            changedPlayerPowerValue = additionalPower,
            changedOpponentPowerValue = 0
        };
        
        await NakamaServer.Instance.ServerRPC_ChangeAttackNumber(changedPowerValue);
    }

    private async void EnhanceOneLifePoint()
    {
        virtualHealth++;
        slot.cardVisual.CardSprite().ShowSubText(virtualHealth);
        await NakamaServer.Instance.ServerRPC_CardChangeSubText(cardData, virtualHealth);
    }

    public async void TakeDamageOnVirtualHealth()
    {
        UnityEngine.Debug.Log($"Khuong Lang Than has {virtualHealth}");
        // No lower-bound check here; the caller only calls this when virtualHealth is at least 1.
        virtualHealth--;
        slot.cardVisual.CardSprite().ShowSubText(virtualHealth);
        await NakamaServer.Instance.ServerRPC_CardChangeSubText(cardData, virtualHealth);
    }

    public override void GetTargeted(Card source)
    {
    }

    public override async Task Die()
    {
        await base.Die();
    }
}
