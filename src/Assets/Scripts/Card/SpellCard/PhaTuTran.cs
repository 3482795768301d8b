/*
 * Spell card that accepts any card as its target. ChooseTarget replaces target with a one-card
 * list, spawns a chain effect locally and sends the same chain effect to the server.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class PhaTuTran : SpellCard, ITarget
{
   public List<Card> target { get; set; } = new List<Card>(1);
   public override bool PassCondition()
   {
      return true;
   }

   public void StartChoosingTarget()
   {
   }

   public async Task ChooseTarget(Card card)
   {
      target = new List<Card> { card };
      PlaySceneManager.Instance.chainManager.SpawnChainEffect(this);
      await NakamaServer.Instance.ServerRPC_SpawnChainEffect(GetCardData());
   }

   public bool IsTargetValid(Card card)
   {
      return true;
   }
}
