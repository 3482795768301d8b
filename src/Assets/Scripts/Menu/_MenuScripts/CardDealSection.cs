using System;
using UnityEngine;
using UnityEngine.UI;

public class CardDealSection : MonoBehaviour
{
    private Hand playerHand;
    private Image image;
    
    // Cache the image component and disable raycasts
    private void Awake()
    {
        image = GetComponent<Image>();
        // Ignores pointer hits until a drag begins, so clicks pass through to what lies beneath.
        image.raycastTarget = false;
    }

    // Subscribe to events when the script starts
    private void Start()
    {
        // Found by exact object name; if that object is renamed, Find returns null and this line
        // throws.
        playerHand = GameObject.Find("Hand (Player)").GetComponent<Hand>();

        playerHand.OnDragCard += PlayerHand_OnDragCard;
        playerHand.OnNoLongerDragCard += PlayerHand_OnNoLongerDragCard;
    }

    // Event handler for when a card is being dragged
    private void PlayerHand_OnDragCard(object sender, EventArgs e)
    {
        // Allow raycasts when dragging
        image.raycastTarget = true;
    }

    // Event handler for when the card is no longer being dragged
    private void PlayerHand_OnNoLongerDragCard(object sender, EventArgs e)
    {
        // Stop raycasts when not dragging
        image.raycastTarget = false;
    }
}
