/*
 * Implements a hero with two skills, chosen through CardHolderManager. The main skill summons
 * another allied hero that the player picks. The sub skill creates a protection card in the
 * player's hand. A pick goes through ChooseTarget and IsTargetValid, which store the hero in both
 * the local target list and CombatManager.additionalPlayerSelectedHeroCard. SummonAnotherHero
 * later reads it from CombatManager, so a target must be chosen before PerformEffect runs the main
 * skill. Each skill that runs also passes the turn.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
public class SonDaNhan : HeroCard, ITarget
{
   public List<Card> target { get; set; }

    private void Start()
    {
        target = new List<Card>(1);
    }
    /// <summary>
    /// Each skill that is currently usable adds its own requirement. When both skills are usable,
    /// both must hold.
    /// </summary>
    public override bool PassCondition()
    {
        
        if (CardHolderManager.Instance.CanUseMainSkill())
        {
            // The hero list includes this card, so at least one other hero is needed to summon.
            if (GameManager.Instance.playerCardManager.heroCards.Count < 2)
            {
                return false;
            }
        }

        if (CardHolderManager.Instance.CanUseSubSkill())
        {
            int woodCount = 0;
            foreach (var heroCards in GameManager.Instance.playerCardManager.heroCards)
            {
                if (heroCards.cardData.element == Cards.Element.Wood)
                {
                    woodCount++;
                }
            }

            // For example, two Wood heroes fail this check and three pass it.
            if (woodCount < 3)
            {
                return false;
            }
        }
        
        return true;
    }

    public override void GetTargeted(Card source)
    {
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
            return;
        }
        
        // Clearing first keeps at most one chosen hero, and a new pick replaces the old one.
        target.Clear();
        target.Add((HeroCard) card);
        CombatManager.Instance.additionalPlayerSelectedHeroCard = (HeroCard) card;
    }

    public bool IsTargetValid(Card card)
    {
        // This rejects non-heroes, this card itself and the opponent's cards.
        if (!(card is HeroCard) || card == this || !card.cardData.isPlayer)
        {
            NotificationText.Instance.ShowNormal(new Notification
            {
                description = "You can only summon another alive allied hero"
            });
            return false;
        }
        // This removes the glow from the previous pick before the new one is displayed.
        if (target.Count != 0)
        {
            target[0].slot.cardVisual.CardSprite().HideGlow();
        }

        SkillPopupCanvas.Instance.DisplayTarget(card);

        return true;
    }

    public override async Task PerformEffect()
    {
        if(!CanPerform()) return;
        
        await base.PerformEffect();

        if (CardHolderManager.Instance.CanUseMainSkill())
        {
            // SummonAnotherHero is async void and is not awaited. Its steps up to the server call
            // run first, but the server call and the isSpecialCase flag can finish after the turn
            // is passed.
            SummonAnotherHero();
            TurnManager.Instance.PassTurnAutomatically();
        }

        if (CardHolderManager.Instance.CanUseSubSkill())
        {
            CreateProtectionField();
            TurnManager.Instance.PassTurnAutomatically();
        }
    }

    private async void SummonAnotherHero()
    {
        HeroCard summonedHero = CombatManager.Instance.additionalPlayerSelectedHeroCard;
        // This lifts the chosen hero's slot 35 units in local space and then fires that slot's
        // click handler.
        summonedHero.slot.transform.localPosition += Vector3.up * 35;
        summonedHero.slot.OnPointerClickEvent.Invoke(summonedHero.slot);
        await NakamaServer.Instance.ServerRPC_SummonHeroCard(summonedHero.name);
        GameManager.Instance.isSpecialCase = true;
    }

    private async void CreateProtectionField()
    {
        CardManager cardManager = GameManager.Instance.playerCardManager;
        // A new card object is created under the deck, and its first child holds the
        // CardInitializer and Slot.
        GameObject cardObject =
            Instantiate(cardManager.cardInitializer, cardManager.deck);
        CardInitializer cardInitializer = cardObject.transform.GetChild(0).GetComponent<CardInitializer>();
        Slot slot = cardInitializer.GetComponent<Slot>();
        cardInitializer.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        
        Cards.CardData cardData = Resources.Load<CardScriptableObjects>("ScriptableObjects/SonDaNhanCreatedCard")
            .cardData;
        // Every field is taken from the template asset except owner, id and isPlayer, which mark
        // the card as the local player's.
        Cards.CardData protectionCardData = new Cards.CardData
        {
            cardType = cardData.cardType,
            trait = cardData.trait,
            element = cardData.element,
            name = cardData.name,
            parentName = cardData.parentName,
            power = cardData.power,
            spellSkill = cardData.spellSkill,
            spellType = cardData.spellType,
            mainSkill = cardData.mainSkill,
            subSkill = cardData.subSkill,
            health = cardData.health,
            cardDebuffList = cardData.cardDebuffList,
            userID = NakamaServer.Instance.playerList.players[0].playerName,
            id = 98,
            isPlayer = true,
        }; 
        // The card is placed in hand and drawn locally first, then sent to the server without
        // being awaited.
        cardInitializer.InitializeInHand(protectionCardData);
        slot.GetDrawn();
        
        NakamaServer.Instance.ServerRPC_CreateCard(protectionCardData);
    }
}
