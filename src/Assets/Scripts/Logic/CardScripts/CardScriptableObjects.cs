/*
 * Asset that pairs one card's data with its sprite, creatable from the asset menu.
 */
using Cards;
using UnityEngine;

[CreateAssetMenu()]
public class CardScriptableObjects : ScriptableObject
{
    public CardData cardData;
    public Sprite cardSprite;
}
