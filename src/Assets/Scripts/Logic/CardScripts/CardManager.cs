/*
 * Deals and tracks cards for one side of the board, and applies opponent actions received from the
 * server to local card objects. After a two-second wait at start, it fills the five hero slots
 * from the game manager's first or second hero list, chosen by this object's name. Cards are
 * spawned under the deck from a prefab, filled with a rebuilt CardData, added to `cardsInDeck` and
 * then drawn. Server-driven methods find the target card by a name made from its CardData,
 * swapping the Player and Enemy tags to reach the local copy, then play, damage, hunt or kill it.
 * `OnPlayCard` is the event that card glow listens to.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cards;
using DG.Tweening;
using EditorAttributes;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class CardManager : MonoBehaviour
{
    public bool isTesting;
    
    [Header("Card Data holders")]
    public CardInitializer[] heroCardInitializers;
    public List<HeroCard> heroCards;
    
    [Header("Spawning cards")]
    private const int cardSpawnedAtFirstRound = 6;
    public Transform deck;
    public Transform cardHolder;
    /// <summary>
    /// Filled in spawn order. DrawCard reads the last slot added through the side's index counter.
    /// </summary>
    public List<Slot> cardsInDeck;
    public GameObject cardInitializer;
    
    
    [Space] 
    public int playerCurrentCardIndex;
    public int opponentCurrentCardIndex;
    
    
    [Space]
    public Transform tempHolder;

    public event EventHandler OnPlayCard;
    
    #region Editor
    
    [ButtonField("DrawAtFirstRound_Player", "", 18)]
    [SerializeField] private EditorAttributes.Void spawnCardButton;

    [ButtonField("DrawAtFirstRound_Opponent", "", 18)]
    [SerializeField] private EditorAttributes.Void spawnOpponentCardButton;
    
    [ButtonField("DrawAtFirstRound_Player", "", 18)]
    [SerializeField] private EditorAttributes.Void drawFirst;

    #endregion

    private async void Start()
    {
        playerCurrentCardIndex = 0;
        opponentCurrentCardIndex = 0;
        // Hero initialization is deferred by two seconds, so the game manager's hero data lists
        // are read only after that delay.
        await Task.Delay(2000);
        InitializeHeroCard();
    }
    
    private void InitializeHeroCard()
    {
        // The side is chosen by this GameObject's name. The matching object loads the first
        // player's five heroes as isPlayer true, and every other manager loads the second list as
        // isPlayer false.
        if (name == "=====Green_Side=====") // First player
        {
            for (var i = 0; i < 5; i++)
            {
                var oldCardData = GameManager.Instance.heroCardDataFirst[i].cardData;
                var cardData = new CardData()
                {
                    cardType = oldCardData.cardType,
                    trait = oldCardData.trait,
                    element = oldCardData.element,
                    name = oldCardData.name,
                    id = oldCardData.id,
                    parentName = oldCardData.parentName,
                    isPlayer = true,
                    userID = oldCardData.userID,
                    power = oldCardData.power,
                    spellSkill = oldCardData.spellSkill,
                    spellType = oldCardData.spellType,
                    mainSkill = oldCardData.mainSkill,
                    subSkill = oldCardData.subSkill,
                    health = oldCardData.health,
                    cardDebuffList = oldCardData.cardDebuffList
                };
                heroCardInitializers[i].InitializeHeroCard(cardData);
            }
        }
        else // Second player
        {
            for (var i = 0; i < 5; i++)
            {
                var oldCardData = GameManager.Instance.heroCardDataSecond[i].cardData;
                var cardData = new CardData()
                {
                    cardType = oldCardData.cardType,
                    trait = oldCardData.trait,
                    element = oldCardData.element,
                    name = oldCardData.name,
                    id = oldCardData.id,
                    parentName = oldCardData.parentName,
                    isPlayer = false,
                    userID = oldCardData.userID,
                    power = oldCardData.power,
                    spellSkill = oldCardData.spellSkill,
                    spellType = oldCardData.spellType,
                    mainSkill = oldCardData.mainSkill,
                    subSkill = oldCardData.subSkill,
                    health = oldCardData.health,
                    cardDebuffList = oldCardData.cardDebuffList
                };
                heroCardInitializers[i].InitializeHeroCard(cardData);
            }
        }
    }

    public void CreateCard(CardData cardData)
    {
        // The prefab's first child carries the CardInitializer and Slot components, and that child
        // is what gets positioned and initialized.
        var spawnedCard = Instantiate(cardInitializer, deck).transform.GetChild(0).GetComponent<CardInitializer>();
        var slotSpawned = spawnedCard.GetComponent<Slot>();
        spawnedCard.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        // Cards created from server data are always marked as not the local player's and take the
        // second listed player's name as owner. The card is drawn straight away and is not added
        // to cardsInDeck.
        var newCardData = new CardData()
        {
            isPlayer = false,
            userID = NakamaServer.Instance.playerList.players[1].playerName,
            id = cardData.id,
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
            cardDebuffList = cardData.cardDebuffList
        };
        
        spawnedCard.InitializeInHand(newCardData);
        slotSpawned.GetDrawn();
    }

    public void SummonHeroCard(string cardName)
    {
        var heroCard = GameObject.Find(cardName).GetComponent<HeroCard>();
        Debug.Log($"Summoned card: {heroCard}");
        // The hero's slot is shifted 35 units down and clicked through its own event, and the hero
        // is then recorded as the opponent's extra selection.
        heroCard.slot.transform.localPosition += Vector3.up * -35f;
        heroCard.slot.OnPointerClickEvent.Invoke(heroCard.slot);
        CombatManager.Instance.additionalOpponentSelectedHeroCard = heroCard;
    }

    #region Player

    public async void DrawAtFirstRound_Player()
    {
        for (int i = 0; i < cardSpawnedAtFirstRound; i++)
        {
            // Spawn must come before draw, because drawing reads the slot that spawn has just
            // appended.
            SpawnCard_Player();
            DrawCard_Player();
            await Task.Delay(250);
        }
    }
    
    public async void DrawAtFirstRound_Opponent()
    {
        for (int i = 0; i < cardSpawnedAtFirstRound; i++)
        {
            SpawnCard_Opponent();
            DrawCard_Opponent();
            await Task.Delay(250);
        }
    }
    
    public void SpawnAndDraw_Player()
    {
        SpawnCard_Player();
        DrawCard_Player();
    }

    private void DrawCard_Player()
    {
        // The index already points one past the spawned card. For example, after the first spawn
        // it is 1, so slot 0 is drawn.
        cardsInDeck[playerCurrentCardIndex - 1].GetDrawn();
    }

    private void SpawnCard_Player()
    {
        var cardData = GetCardData_Player();
        playerCurrentCardIndex++;

        var spawnedCard = Instantiate(cardInitializer, deck).transform.GetChild(0).GetComponent<CardInitializer>();

        spawnedCard.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        spawnedCard.InitializeInHand(cardData);
        cardsInDeck.Add(spawnedCard.GetComponent<Slot>());
    }

    private CardData GetCardData_Player()
    {
        // The data is read at the current index before SpawnCard increments it. The first card
        // therefore comes from entry 0 and gets id 0.
        var oldCardData = GameManager.Instance.cardDataListFirst[playerCurrentCardIndex].cardData;
        var cardData = new CardData()
        {
            cardType = oldCardData.cardType,
            trait = oldCardData.trait,
            element = oldCardData.element,
            name = oldCardData.name,
            id = oldCardData.id,
            parentName = oldCardData.parentName,
            isPlayer = oldCardData.isPlayer,
            userID = oldCardData.userID,
            power = oldCardData.power,
            spellSkill = oldCardData.spellSkill,
            spellType = oldCardData.spellType,
            mainSkill = oldCardData.mainSkill,
            subSkill = oldCardData.subSkill,
            health = oldCardData.health,
            cardDebuffList = oldCardData.cardDebuffList
        };
        
        cardData.isPlayer = true;
        cardData.id = playerCurrentCardIndex;
        // Owner name is only set when a server instance exists. Otherwise the source entry's
        // userID is kept.
        if (NakamaServer.Instance != null)
            cardData.userID = NakamaServer.Instance.playerList.players[0].playerName;


        return cardData;
    }

    #endregion

    #region Opponent

    public void SpawnAndDraw_Opponent()
    {
        SpawnCard_Opponent();
        DrawCard_Opponent();
    }

    private void DrawCard_Opponent()
    {
        cardsInDeck[opponentCurrentCardIndex - 1].GetDrawn();
    }

    private void SpawnCard_Opponent()
    {
        var cardData = GetCardData_Opponent();
        opponentCurrentCardIndex++;

        var spawnedCard = Instantiate(cardInitializer, deck).transform.GetChild(0).GetComponent<CardInitializer>();

        spawnedCard.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        spawnedCard.InitializeInHand(cardData);
        cardsInDeck.Add(spawnedCard.GetComponent<Slot>());
    }

    private CardData GetCardData_Opponent()
    {
        // This mirrors the player path with the second data list, its own counter, isPlayer false,
        // and the second listed player as owner.
        var oldCardData = GameManager.Instance.cardDataListSecond[opponentCurrentCardIndex].cardData;
        var cardData = new CardData()
        {
            cardType = oldCardData.cardType,
            trait = oldCardData.trait,
            element = oldCardData.element,
            name = oldCardData.name,
            id = oldCardData.id,
            parentName = oldCardData.parentName,
            isPlayer = oldCardData.isPlayer,
            userID = oldCardData.userID,
            power = oldCardData.power,
            spellSkill = oldCardData.spellSkill,
            spellType = oldCardData.spellType,
            mainSkill = oldCardData.mainSkill,
            subSkill = oldCardData.subSkill,
            health = oldCardData.health,
            cardDebuffList = oldCardData.cardDebuffList
        };
        cardData.isPlayer = false;
        cardData.id = opponentCurrentCardIndex;
        if (NakamaServer.Instance != null)
            cardData.userID = NakamaServer.Instance.playerList.players[1].playerName;

        return cardData;
    }

    #endregion


    public async void DestroyCard(CardData cardData)
    {
        // The name from the incoming data is mirrored: a card flagged isPlayer is looked up under
        // its Enemy name, and an opponent card under its Player name.
        var cardName = cardData.isPlayer ? CardDataConverter.CardName(cardData).Replace("Player", "Enemy") : CardDataConverter.CardName(cardData).Replace("Enemy", "Player");
        var corrCard = GameObject.Find(cardName).GetComponent<Card>();
        Debug.Log(corrCard);
        await corrCard.Die();
    }

    public async void CardTakeDamage(CardData cardData)
    {
        // Data whose owner is the first listed player is ignored here, so only the other player's
        // reports change local heroes.
        if (NakamaServer.Instance != null && cardData.userID == NakamaServer.Instance.playerList.players[0].playerName) return;
        
        var cardName = cardData.isPlayer ? CardDataConverter.CardName(cardData).Replace("Player", "Enemy") : CardDataConverter.CardName(cardData).Replace("Enemy", "Player");
        var corrCard = GameObject.Find(cardName).GetComponent<HeroCard>();
        Debug.Log(corrCard);
        await corrCard.TakeDamage(-1);
    }

    public async void CardChangeSubText(NakamaServer.CardChangeSubText data)
    {
        var corrCard = GameObject.Find(data.cardName).GetComponent<HeroCard>();
        Debug.Log(corrCard);
        corrCard.slot.cardVisual.CardSprite().ShowSubText(data.value);
    }

    public async void HuntCard(CardData cardData)
    {
        Debug.Log(" ===================== HUNT CARDS ======================");
        if (NakamaServer.Instance!= null && cardData.userID == NakamaServer.Instance.playerList.players[0].playerName) return;
        
        var cardName = cardData.isPlayer ? CardDataConverter.CardName(cardData).Replace("Player", "Enemy") : CardDataConverter.CardName(cardData).Replace("Enemy", "Player");
        IHuntedHandler huntedCard = GameObject.Find(cardName).GetComponent<HeroCard>();
        Debug.Log(huntedCard);
        huntedCard.GetHunted();
    }

    public event OpponentPlayCardDelegate OnOpponentPlayCard;
    public delegate void OpponentPlayCardDelegate(CardData cardData);
    public void SendEvent_OpponentPlayCard(CardData cardData)
    {
        Debug.Log(" ===================== OPPONENT PLAY CARD ======================");
        Debug.Log(cardData.name + cardData.isPlayer + cardData.power);

        // Holder and card names always have Player swapped for Enemy. The found card is then moved
        // into that holder through the slot's server drop path.
        var holderName = cardData.parentName.Replace("Player", "Enemy");
        var corrParent = GameObject.Find(holderName).GetComponent<CardHolder>();
        var cardName = CardDataConverter.CardName(cardData).Replace("Player", "Enemy");
        Debug.Log(cardName);
        var corrCard = GameObject.Find(cardName).GetComponent<Card>();
        corrCard.slot.GetDroppedToNewParent_Server(corrParent);
    }

    public void CardManager_OnPlayCard()
    {
        // Listeners such as each card's glow check run only when this is called, and nothing here
        // invokes it.
        OnPlayCard?.Invoke(this, EventArgs.Empty);
    }
}
