/*
 * Hero card whose main skill arms a charge that grows over combats, and whose sub skill disarms it
 * and sets the fire-hero multiplier to 2. While armed, every CombatCalculation phase outside the
 * Defense state raises the stored attack power by one, shows and syncs it as the card's sub text,
 * and adds it to the player's attack number. The skill choice is made by CardHolderManager, and
 * the turn passes automatically afterwards.
 */
using Cards;
using System.Threading.Tasks;
using UnityEngine;

public class DuongThienDieu : HeroCard
{
    /// <summary>
    /// Stored charge, shown as the card's sub text; reset to 0 when the main skill arms it.
    /// </summary>
    public int attackPower;
    public int fireHeroPowerMultiplier = 1;
    /// <summary>
    /// Gates both phase handlers; only the main skill sets it and the sub skill clears it.
    /// </summary>
    public bool isTriggeredFirstTime;
    public bool isTriggeredSecondTime;

    private void Start()
    {
        TurnManager.Instance.OnPhaseChanged += IncreaseAttackPowerByOneEachRound;
        // Subscribed after the increment handler, so it runs second and reads the value already
        // raised before that handler's first await.
        TurnManager.Instance.OnPhaseChanged += UnleashPower;
    }

    private async void IncreaseAttackPowerByOneEachRound(Phase phase)
    {
        if (!isTriggeredFirstTime) return;
        // Nothing is counted while combat is in the Defense state.
        if (CombatManager.Instance.GetState() == CombatManager.State.Defense) return;
        if (phase != Phase.CombatCalculation) return;

        attackPower++;
        Debug.Log("Stored attack power" + attackPower);
        slot.cardVisual.CardSprite().ShowSubText(attackPower);
        await NakamaServer.Instance.ServerRPC_CardChangeSubText(cardData, attackPower);
    }

    private async void UnleashPower(Phase phase)
    {
        if (!isTriggeredFirstTime) return;
        if (CombatManager.Instance.GetState() == CombatManager.State.Defense) return;
        if (phase != Phase.CombatCalculation) return;

        // Sends the whole stored value each time, so counted combats after arming send 1, then 2,
        // then 3.
        ChangedPowerValue changedPowerValue = new ChangedPowerValue
        {
            changedPlayerPowerValue = attackPower,
            changedOpponentPowerValue = 0,
        };
        await NakamaServer.Instance.ServerRPC_ChangeAttackNumber(changedPowerValue);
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
        if (!CanPerform()) return;
        
        await base.PerformEffect();
        if (CardHolderManager.Instance.CanUseMainSkill())
        {
            IncreaseDamage();
        }
        else if (CardHolderManager.Instance.CanUseSubSkill())
        {
            // Checked only when the main skill is unavailable.
            DoubleTheEffectOfFireHero();
        }
        
        TurnManager.Instance.PassTurnAutomatically();
    }

    void IncreaseDamage()
    {
        attackPower = 0;
        isTriggeredFirstTime = true;
    }

    void DoubleTheEffectOfFireHero()
    {
        // Clearing the flag stops both phase handlers from counting or sending power.
        isTriggeredFirstTime = false;
        isTriggeredSecondTime = true;
        fireHeroPowerMultiplier = 2;
    }
}
