/*
 * Implements a hero that destroys up to two chosen opponent spell cards. ChooseTarget adds
 * distinct valid picks and re-enables choosing while fewer than two are held. PerformEffect kills
 * each pick locally, reports it to the server, clears the list and passes the turn.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class ThaiLongNuong : HeroCard, ITarget
{
    public List<Card> target { get; set; }

    private void Start()
    {
        target = new List<Card>(2);
    }
    public override bool PassCondition()
    {
        return true;
    }

    public void StartChoosingTarget()
    {
        Debug.Log("start choosing target");
        SkillPopupCanvas.Instance.canChooseTarget = true;
        SkillPopupCanvas.Instance.ShowForChoosingTarget(this);
    }

    public async Task ChooseTarget(Card card)
    {
        if (!IsTargetValid(card))
        {
            NotificationText.Instance.ShowNormal(new Notification
            {
                description = "Target must be opponent spell card"
            });
            return;
        }

        // A card that is already chosen is ignored, so the same spell is never counted twice.
        if (target.Contains(card)) return;
        target.Add(card);
        Debug.Log(cardData.name + " chose " + card.cardData.name);

        // Choosing is reopened only while one slot is left, so a second pick ends the selection.
        if (target.Count < 2)
        {
            SkillPopupCanvas.Instance.canChooseTarget = true;
        }
    }

    public bool IsTargetValid(Card card)
    {
        // Only spell cards that do not belong to the player pass this check.
        if (card.GetCardData().cardType != Cards.TypeOfCard.Spell || card.cardData.isPlayer)
        {
            return false;
        }

        // A valid check also highlights the card as a side effect.
        SkillPopupCanvas.Instance.DisplayTarget(card);

        return true;
    }

    public override async Task PerformEffect()
    {
        if(!CanPerform()) return;
        
        await base.PerformEffect();
        foreach (Card spellCard in target)
        {
            // Each card dies locally before its death is sent to the server.
            await spellCard.Die();
            await NakamaServer.Instance.ServerRPC_CardDie(spellCard.GetCardData());
        }
        target.Clear();
        TurnManager.Instance.PassTurnAutomatically();
    }

    public override void GetTargeted(Card source)
    {
    }
}
