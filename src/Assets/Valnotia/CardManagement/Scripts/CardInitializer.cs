/*
 * Turns this object into a playable card: it adds the component whose type name equals the card
 * data's name, initializes that Card with the data, then removes this initializer. The in-hand
 * paths also initialize the Slot and wait 100 ms before removing it; the hero path skips the Slot
 * and removes it at once. With the testing flag set, Awake runs the in-hand path using the data
 * from the assigned scriptable object.
 */
using System;
using EditorAttributes;
using System.Threading.Tasks;
using UnityEngine;
using Cards;
using UnityEngine.PlayerLoop;
public class CardInitializer : MonoBehaviour
{
    public bool isTesting;
    public CardData cardData;
    private Card card;

    [SerializeField]
    private Slot slot;

    public CardScriptableObjects cardScriptableObjects ;

    [ButtonField(nameof(Testing_InitializeInHand))]
    [SerializeField]
    private EditorAttributes.Void test;

    private void Awake()
    {
        // Overwrites any serialized Slot with the one on this same object, which the in-hand paths
        // then initialize.
        slot = GetComponent<Slot>();
        if (isTesting) Testing_InitializeInHand();
    }

    public async void Testing_InitializeInHand()
    {
        cardData = cardScriptableObjects.cardData;
        // The name must resolve through Type.GetType to a type deriving from Card, or
        // GetComponent<Card> finds nothing.
        Type cardScript = Type.GetType(cardData.name);
        gameObject.AddComponent(cardScript);
        card = GetComponent<Card>();
        card.Initialize(cardData);

        slot.Initialize();
        await Task.Delay(100);
        Destroy(this);
    }

    public async void InitializeInHand(CardData cd)
    {
        cardData = cd;
        Type cardScript = Type.GetType(cd.name);
        gameObject.AddComponent(cardScript);
        card = GetComponent<Card>();
        card.Initialize(cd);
        slot.Initialize();
        await Task.Delay(100);
        Destroy(this);
    }

    public void InitializeHeroCard(Cards.CardData cd)
    {
        this.cardData = cd;
        Type cardScript = Type.GetType(cd.name);
        gameObject.AddComponent(cardScript);
        card = GetComponent<Card>();
        card.Initialize(cardData);
        Destroy(this);
    }
}
