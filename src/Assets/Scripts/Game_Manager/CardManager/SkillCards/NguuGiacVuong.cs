/*
 * Hero card whose effect puts a new card into the player's hand, then passes the turn
 * automatically. It instantiates the card-initializer prefab under the deck, takes the first child
 * of the instance, and resets its anchored position to zero. It then copies the template card data
 * loaded from Resources into a new CardData for the local player. The card is initialized in hand,
 * drawn, and announced to the server.
 */
using System.Threading.Tasks;
using Cards;
using EditorAttributes;
using UnityEngine;

public class NguuGiacVuong : HeroCard
{
    /// <summary>
    /// Inspector button bound to the card-creating method.
    /// </summary>
    [SerializeField, ButtonField(nameof(CreateAProtectionCardFor3Rounds), "", 18f)]
    private Void test;

    public override bool PassCondition()
    {
        return true;
    }

    public override async Task PerformEffect()
    {
        if (!CanPerform()) return;

        await base.PerformEffect();
        CreateAProtectionCardFor3Rounds();
        TurnManager.Instance.PassTurnAutomatically();
    }

    private void CreateAProtectionCardFor3Rounds()
    {
        CardManager cardManager = GameManager.Instance.playerCardManager;
        GameObject cardObject =
            Instantiate(cardManager.cardInitializer, cardManager.deck).transform.GetChild(0).gameObject;
        CardInitializer cardInitializer = cardObject.GetComponent<CardInitializer>();
        Slot slot = cardInitializer.GetComponent<Slot>();

        RectTransform objectRectTransform = cardInitializer.GetComponent<RectTransform>();

        objectRectTransform.anchoredPosition = Vector2.zero;

        CardData createdCardData = Resources.Load<CardScriptableObjects>("ScriptableObjects/NguuGiacVuongCreatedCard")
            .cardData;

        // The card's fields come from the template; owner, id and isPlayer are set here.
        CardData cardData = new CardData
        {
            cardType = createdCardData.cardType,
            trait = createdCardData.trait,
            element = createdCardData.element,
            name = createdCardData.name,
            parentName = createdCardData.parentName,
            power = createdCardData.power,
            spellSkill = createdCardData.spellSkill,
            spellType = createdCardData.spellType,
            mainSkill = createdCardData.mainSkill,
            subSkill = createdCardData.subSkill,
            health = createdCardData.health,
            cardDebuffList = createdCardData.cardDebuffList,
            userID = NakamaServer.Instance.playerList.players[0].playerName,
            id = 99,
            isPlayer = true,
        };
        cardInitializer.InitializeInHand(cardData);
        slot.GetDrawn();
        // Not awaited, so the turn passes without waiting for the server.
        NakamaServer.Instance.ServerRPC_CreateCard(cardData);
    }

    public override void GetTargeted(Card source)
    {
    }

    public override async Task Die()
    {
        await base.Die();
    }
}
