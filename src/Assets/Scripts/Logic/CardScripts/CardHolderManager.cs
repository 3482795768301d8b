/*
 * Scene-wide registry of board holders. It finds a free holder for a card by type, checks the
 * number holder for hero skill use, and sends a 1–6 roll to the server. Awake publishes the
 * instance as a static singleton, and the last one to wake wins. Callers such as skill checks
 * depend on `numberCardHolder` and the `cardHolders` array being assigned in the inspector.
 */
using Cards;
using UnityEngine;

public class CardHolderManager : MonoBehaviour
{
    [HideInInspector] public int random;
    
    [Header("Player Section")]
    public CardManager playerCardManager;
    public Hand playerHand;
    
    [Header("Opponent Section")]
    public CardManager opponentCardManager;
    public Hand opponentHand;
    
    [SerializeField] private CardHolder[] cardHolders;
    [SerializeField] public CardHolder numberCardHolder;
    [SerializeField] public CardHolder spellCardHolder;

    public static CardHolderManager Instance { get; private set; }
    private void Awake()
    {
        Instance = this;
    }

    public CardHolder FindAvailableCardHolder(CardData cardData)
    {
        CardHolder availableCardHolder = null;
        switch (cardData.cardType)
        {
            case TypeOfCard.Spell:
                // Holders are scanned in array order and the first available one of the matching
                // type wins. The result is null if none is free or the card type is neither Spell
                // nor Num.
                for (int i = 0; i < cardHolders.Length; i++)
                {
                    if (cardHolders[i].IsAvailable() && cardHolders[i].cardHolderType == CardHolderType.Spell)
                    {
                        availableCardHolder = cardHolders[i];
                        break;
                    }
                }
                break;
            
            case TypeOfCard.Num:
                for (int i = 0; i < cardHolders.Length; i++)
                {
                    if (cardHolders[i].IsAvailable() && cardHolders[i].cardHolderType == CardHolderType.Num)
                    {
                        availableCardHolder = cardHolders[i];
                        break;
                    }
                }
                break;
        }

        return availableCardHolder;
    }

    public void AddCard(Card card)
    {
    }

    public bool CanUseMainSkill()
    {
        return numberCardHolder.HeroCardCanUseMainSkill();
    }

    public bool CanUseSubSkill()
    {
        return numberCardHolder.HeroCardCanUseSubSkill();
    }

    public async void FlipCoin()
    {
        // Unity's integer Random.Range excludes its upper bound, so this yields 1 to 6. The value
        // stays in `random` after the server call.
        random = Random.Range(1, 7);
        await NakamaServer.Instance.ServerRPC_GetDiceResult(random);
    }
}
