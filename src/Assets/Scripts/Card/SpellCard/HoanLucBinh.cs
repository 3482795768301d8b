/*
 * Spell card that sacrifices an allied hero not in combat and then swaps the two combat power
 * values. PerformEffect flips the card on the server, runs the base effect, kills target[0]
 * locally and on the server, passes the turn, animates, and sends the swap last. ChooseTarget must
 * therefore have stored a valid target first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class HoanLucBinh : SpellCard, ITarget
{
    public List<Card> target { get; set; }

    private void Start()
    {
        target = new List<Card>(1);
    }

    public override bool PassCondition()
    {
        List<HeroCard> list = GameManager.Instance.playerCardManager.heroCards;
        // Find returns a HeroCard. Unity's Object-to-bool conversion makes that true only when a
        // matching, non-destroyed card exists.
        bool hasNonCombatHero = list.Find(t => !t.slot.GetCombatState());
        if (hasNonCombatHero) return true;
        NotificationText.Instance.ShowNormal(new Notification
        {
            description = "Must have alive allied hero that's not in combat"
        });
        return false;
    }

    public void StartChoosingTarget()
    {
        Debug.Log("Start choosing target");
        SkillPopupCanvas.Instance.ShowForChoosingTarget(this);
    }

    public async Task ChooseTarget(Card card)
    {
        if (!IsTargetValid(card))
        {
            NotificationText.Instance.ShowNormal(new Notification
            {
                description = "Target must be alive allied hero that's not in combat"
            });
            return;
        }

        target.Clear();
        Debug.Log("Target chosed");
        target.Add((HeroCard) card);
        
    }

    public bool IsTargetValid(Card card)
    {
        // Rejects non-heroes, this card itself, opponent cards and the player's in-combat hero. A
        // valid card is also shown in the popup.
        if (!(card is HeroCard) || card == this || !card.GetCardData().isPlayer || card == CombatManager.Instance.GetPlayerHeroCard())
        {
            return false;
        }

        SkillPopupCanvas.Instance.DisplayTarget(card);

        return true;
        
    }

    public override async Task PerformEffect()
    {
        if(!CanPerform()) return;

        await NakamaServer.Instance.ServerRPC_FlipCard(cardData);
        
        await base.PerformEffect();
        await target[0].Die();
        await NakamaServer.Instance.ServerRPC_CardDie(target[0].GetCardData());
        TurnManager.Instance.PassTurnAutomatically();
        AnimateCardWhenStopChoosingTarget();

        SwapAttackPower();
    }

    private async void SwapAttackPower()
    {
        Debug.Log("swap attack power");
        
        int playerPower = CombatManager.Instance.playerPower.Power();
        int opponentPower = CombatManager.Instance.opponentPower.Power();
        
        // The deltas move each side to the other's value. For example, player 4 and opponent 9
        // give +5 and -5, ending at 9 and 4.
        ChangedPowerValue value = new ChangedPowerValue
        {
            changedPlayerPowerValue = opponentPower - playerPower,
            changedOpponentPowerValue = playerPower - opponentPower
        };

        await NakamaServer.Instance.ServerRPC_ChangeAttackNumber(value);
    }
    
    
}
