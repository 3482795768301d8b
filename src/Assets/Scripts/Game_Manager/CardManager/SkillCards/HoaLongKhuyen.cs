/*
 * A hero card that marks a chosen enemy hero as hunted. The target must be a HeroCard whose
 * isPlayer flag is false, and choosing one moves the highlight just as the other targeting cards
 * do. PerformEffect starts MarkTarget without awaiting it and then passes the turn, so the turn
 * passes before the hunt calls to the server complete. Hunting repeats once per DuongThienDieu
 * multiplier step.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cards;
using UnityEngine;

public class HoaLongKhuyen : HeroCard, ITarget
{
    public List<Card> target { get; set; }

    private void Start()
    {
        target = new List<Card>(1);
    }

    public override bool PassCondition()
    {
        return true;
    }

    public override void GetTargeted(Card source)
    {
    }

    public void StartChoosingTarget()
    {
        SkillPopupCanvas.Instance.ShowForChoosingTarget(this);
    }

    public async Task ChooseTarget(Card card)
    {
        if (!IsTargetValid(card))
        {
            NotificationText.Instance.ShowNormal(new Notification { description = "Target must be enemy hero card" });
            return;
        }

        target.Clear();
        target.Add(card);
    }

    public bool IsTargetValid(Card card)
    {
        // Treats a card whose isPlayer is set as friendly. This covers cards flagged by the copy
        // effects in the other hero cards.
        if (card is not HeroCard || card.cardData.isPlayer)
        {
            return false;
        }

        if (target.Count != 0)
        {
            target[0].slot.cardVisual.CardSprite().HideGlow();
        }

        SkillPopupCanvas.Instance.DisplayTarget(card);

        return true;
    }


    public override Task Die()
    {
        return base.Die();
    }

    public override async Task PerformEffect()
    {
        if (!CanPerform()) return;
        
        await base.PerformEffect();
        MarkTarget();
        TurnManager.Instance.PassTurnAutomatically();
    }

    private async void MarkTarget()
    {
        // Targets that do not implement IHuntedHandler are silently skipped and nothing is sent.
        IHuntedHandler canHuntable = target[0] as IHuntedHandler;
        if (canHuntable == null) return;

        int fireMult = 1;
        DuongThienDieu duongThienDieu =
            (DuongThienDieu)GameManager.Instance.playerCardManager.heroCards.Find(t =>
                t.cardData.name == nameof(DuongThienDieu));
        
        if (duongThienDieu != null && duongThienDieu.isTriggeredSecondTime)
        {
            fireMult = duongThienDieu.fireHeroPowerMultiplier;
        }

        // For example, a multiplier of 3 calls GetHunted three times and sends three hunt calls,
        // each awaited in turn.
        for (int i = 0; i < fireMult; i++)
        {
            Debug.Log(target[0].gameObject);
            canHuntable.GetHunted();
            await NakamaServer.Instance.ServerRPC_HuntCard(target[0].cardData);
        }
    }
}
