/*
 * Hero card that, after its base effect, raises the player's attack number by how many Human-trait
 * hero cards are on the board, then passes the turn. Both players' hero lists are counted after a
 * two-second wait. The turn pass sits inside the helper, so it comes only after the server call
 * returns.
 */
using System.Threading.Tasks;
using Cards;
using EditorAttributes;
using UnityEngine;

public class CuuDaTuong : HeroCard
{
    /// <summary>
    /// Inspector button bound to PerformEffect.
    /// </summary>
    [SerializeField, ButtonField(nameof(PerformEffect), "", 18f)]
    private Void b;

    public override bool PassCondition()
    {
        return true;
    }

    public override async Task PerformEffect()
    {
        if (!CanPerform()) return;

        await base.PerformEffect();
        await GainPowerBasedOnSameTraitHeroCards();
    }

    private async Task GainPowerBasedOnSameTraitHeroCards()
    {
        // Waits two seconds before counting.
        await Task.Delay(2000);
        int sameTraitHeroCards = 0;
        foreach (HeroCard heroCard in GameManager.Instance.playerCardManager.heroCards)
        {
            if (heroCard.GetCardData().trait.Contains(Trait.Human))
            {
                sameTraitHeroCards += 1;
            }
        }

        // Opponent heroes count as well, so two Human heroes on the player's side plus one on the
        // opponent's give +3 power.
        foreach (HeroCard heroCard in GameManager.Instance.opponentCardManager.heroCards)
        {
            if (heroCard.GetCardData().trait.Contains(Trait.Human))
            {
                sameTraitHeroCards += 1;
            }
        }

        UnityEngine.Debug.Log($"Total same trait hero cards: {sameTraitHeroCards}");

        ChangedPowerValue value = new ChangedPowerValue
        {
            changedPlayerPowerValue = sameTraitHeroCards,
            changedOpponentPowerValue = 0
        };

        await NakamaServer.Instance.ServerRPC_ChangeAttackNumber(value);
        // The turn passes here rather than in PerformEffect.
        TurnManager.Instance.PassTurnAutomatically();
    }

    public override void GetTargeted(Card source)
    {
    }

    public override async Task Die()
    {
        await base.Die();
    }
}
