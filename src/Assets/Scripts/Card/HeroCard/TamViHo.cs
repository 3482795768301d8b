/*
 * Implements a hero whose effect, once performed, damages the opponent on every later Draw phase.
 * The amount can be scaled by an allied DuongThienDieu hero.
 */
using System.Threading.Tasks;
using UnityEngine;

public class TamViHo : HeroCard
{
    public bool isTriggered = false;

    private void Start()
    {
        TurnManager.Instance.OnPhaseChanged += BleedToOpponent;
    }

    private async void BleedToOpponent(Phase phase)
    {
        // isTriggered is set only by PerformEffect, so the handler does nothing before the skill
        // is used.
        if (!isTriggered) return;

        if (phase != Phase.Draw) return;
        
        // The base damage is 1. If an allied DuongThienDieu has triggered a second time, its
        // multiplier replaces this value. For example, a multiplier of 3 shows 3 and sends -3.
        int fireMult = 1;
        DuongThienDieu duongThienDieu = (DuongThienDieu) GameManager.Instance.playerCardManager.heroCards
            .Find(t => t.cardData.name == nameof(DuongThienDieu));
        if (duongThienDieu != null && duongThienDieu.isTriggeredSecondTime)
        {
            fireMult = duongThienDieu.fireHeroPowerMultiplier;
        }

        slot.cardVisual.CardSprite().ShowSubText(fireMult);
        // The value is sent as negative.
        await NakamaServer.Instance.ServerRPC_DealDamageToOpponent(-1 * fireMult);
    }

    public override bool PassCondition()
    {
        return true;
    }

    public override async Task PerformEffect()
    {
        if (!CanPerform()) return;
        
        await base.PerformEffect();
        isTriggered = true;
        TurnManager.Instance.PassTurnAutomatically();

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
