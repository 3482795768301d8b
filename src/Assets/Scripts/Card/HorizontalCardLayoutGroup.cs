/*
 * Lays out the assigned card objects in a centred horizontal row under this transform, repeating
 * every frame from Update so the positions track this transform.
 */
using UnityEngine;

public class HorizontalCardLayoutGroup : MonoBehaviour
{
    [Header("Card Layout Settings")]
    public GameObject[] cards; // Array of card GameObjects

    public float cardSpacing = 1f; // Space between cards
    public float cardHeightOffset = 0.2f; // Vertical offset to simulate a prop

    void Start()
    {
        ArrangeCardsInHand();
    }

    void Update()
    {
        ArrangeCardsInHand();
    }

    public void ArrangeCardsInHand()
    {
        if (cards == null || cards.Length == 0)
        {
            Debug.LogWarning("No cards assigned in the hand.");
            return;
        }

        // Centres the row: with 3 cards and spacing 1, the start is 1 unit left, giving x offsets
        // of -1, 0 and 1.
        Vector3 startingPosition =
            transform.position - new Vector3((cards.Length - 1) * cardSpacing / 2, 0, 0);

        for (int i = 0; i < cards.Length; i++)
        {
            // Height uses the sine of the index in radians, so index 0 sits at 0 and index 1 at
            // about 0.84 of the offset.
            Vector3 cardPosition =
                startingPosition + new Vector3(i * cardSpacing, Mathf.Sin(i) * cardHeightOffset, 0);
            cards[i].transform.position = cardPosition;
            cards[i].transform.SetParent(transform);
        }
    }
}
