/*
 * Controls whether this image catches pointer raycasts: off from Awake and after a hand reset, on
 * while the hand is spread. Start finds the player's hand by the object name "Hand (Player)" and
 * subscribes to its drag events.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HandResetSection : MonoBehaviour
{
    private Hand playerHand;

    private Image image;
    private void Awake()
    {
        image = GetComponent<Image>();
        image.raycastTarget = false;
    }

    private void Start()
    {
        playerHand = GameObject.Find("Hand (Player)").GetComponent<Hand>();
        playerHand.OnDragCard += PlayerHand_OnDragCard;
        playerHand.OnNoLongerDragCard += PlayerHand_OnNoLongerDragCard;
    }

    private void PlayerHand_OnDragCard(object sender, System.EventArgs e)
    {
    }

    private void PlayerHand_OnNoLongerDragCard(object sender, System.EventArgs e)
    {
    }

    public void OnHandReset()
    {
        image.raycastTarget = false;
    }

    public void OnHandSpread()
    {
        image.raycastTarget = true;
    }
}
