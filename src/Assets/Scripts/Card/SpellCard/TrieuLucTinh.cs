/*
 * Implements a spell that targets any card, shows a chain effect locally and on the server, and
 * after a one-second delay kills its target. The kill happens only on the copy owned by the
 * player.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class TrieuLucTinh : SpellCard, ITarget
{
    public List<Card> target { get; set; }

    private void Start()
    {
        target = new List<Card>(1);
    }

    public void StartChoosingTarget()
    {
    }

    public async Task ChooseTarget(Card card)
    {
        // Any card is accepted and appended without a check, and only the first entry is used
        // later.
        target.Add(card);
        PlaySceneManager.Instance.chainManager.SpawnChainEffect(this);
        await NakamaServer.Instance.ServerRPC_SpawnChainEffect(GetCardData());
    }

    public bool IsTargetValid(Card card)
    {
        return true;
    }

    public override bool PassCondition()
    {
        List<HeroCard> list = GameManager.Instance.playerCardManager.heroCards;
        // Find returns null when no hero matches. Unity's bool conversion of the result is true
        // only if some hero's slot reports a combat state of false.
        bool hasInCombatHeroCard = list.Find(t => !t.slot.GetCombatState());
        return hasInCombatHeroCard;
        
    }

    public override async Task PerformEffect()
    {
        Debug.Log(GetCardData().name + " start perform effect animation");
        // This waits one second for the animation before the effect resolves.
        await Task.Delay(1000);
        Debug.Log(GetCardData().name + " perform effect");
        // Only the owner's copy kills the target and reports it, so the opponent's side does not
        // repeat the kill.
        if (GetCardData().isPlayer)
        {
            await target[0].Die();
            await NakamaServer.Instance.ServerRPC_CardDie(target[0].GetCardData());
        }
    }
}
