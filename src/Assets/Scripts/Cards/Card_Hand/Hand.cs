/*
 * Animates a card hand's UI panel between a compact and a spread-out layout with DOTween, and
 * reports each change to a HandResetSection found by name. SpreadOutCards widens the panel by 120
 * per child card and moves it; ShrinkInCards restores a fixed 600 by 270 size. Each one also
 * toggles the spread/shrink button's raycast target after a 0.3 second delay. Starting a drag
 * raises OnDragCard and then shrinks the hand, while ending a drag only raises OnNoLongerDragCard.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Hand : MonoBehaviour
{
    [Header("Private Variables")]
    private RectTransform rectTransform;
    
    [SerializeField] private Image spreadShrinkButton;
    
    private float spreadOutDuration = 0.15f;
    
    private float shrinkInDuration = 0.2f;

    public float spreadOutY;
    
    public float shrinkInY;
    
    private Ease pointerEnterEase = Ease.OutExpo;
    
    private Ease pointerExitEase = Ease.InExpo;

    [Header("Public Variables")]
    public bool isPlayer;
    
    private HandResetSection handResetSection;
    
    public event EventHandler OnDragCard;
    public event EventHandler OnNoLongerDragCard;
    
    #region Awake

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();

        // Sets the starting offset: an opponent hand sits 150 above its anchor and the player's
        // hand sits 150 below it.
        rectTransform.anchoredPosition = !isPlayer ? new Vector2(0, 150) : new Vector2(0, -150);

        // Throws at startup if no object named Hand_Reset_Section exists or if that object lacks
        // the component.
        handResetSection = GameObject.Find("Hand_Reset_Section").GetComponent<HandResetSection>();
    }
    
    #endregion
    #region Spread & Shrink Hand
    
    public void SpreadOutCards()
    {
        StartCoroutine(DisableShrinkButtonBriefly());

        handResetSection.OnHandSpread();

        if (!isPlayer)
        {
            // Width scales with the card count: 7 children give 840, while 5 give 600, which is
            // the same as the shrunk width.
            rectTransform.DOSizeDelta(new Vector2((transform.childCount * 120), 270), spreadOutDuration).SetEase(pointerEnterEase);
            rectTransform.DOAnchorPos(new Vector2(0, spreadOutY), spreadOutDuration).SetEase(pointerEnterEase);   
        }
        else
        {
            rectTransform.DOSizeDelta(new Vector2((transform.childCount * 120), 270), spreadOutDuration).SetEase(pointerEnterEase);
            rectTransform.DOAnchorPos(new Vector2(0, -50), spreadOutDuration).SetEase(pointerEnterEase); 
        }
    }
    
    public void ShrinkInCards()
    {
        StartCoroutine(EnableShrinkButtonBriefly());
        
        handResetSection.OnHandReset();

        // Unlike spreading, an opponent hand returns to a fixed 212 and the player's hand returns
        // to the inspector value shrinkInY.
        if (!isPlayer)
        {
            rectTransform.DOSizeDelta(new Vector2(600, 270), shrinkInDuration).SetEase(pointerExitEase);
            rectTransform.DOAnchorPos(new Vector2(0, 212), shrinkInDuration).SetEase(pointerExitEase);   
        }
        else
        {
            rectTransform.DOSizeDelta(new Vector2(600, 270), shrinkInDuration).SetEase(pointerExitEase);
            rectTransform.DOAnchorPos(new Vector2(0, shrinkInY), shrinkInDuration).SetEase(pointerExitEase); 
        }
    }
    
    private IEnumerator DisableShrinkButtonBriefly()
    {
        // The 0.3 second wait outlasts both tweens (0.15 and 0.2), so the button stops taking
        // clicks only after the spread ends. It stays off until a shrink turns it back on.
        yield return new WaitForSeconds(0.3f);

        spreadShrinkButton.raycastTarget = false;
    }

    private IEnumerator EnableShrinkButtonBriefly()
    {
        yield return new WaitForSeconds(0.3f);

        spreadShrinkButton.raycastTarget = true;
    }
    
    #endregion
    #region Drag Card
    
    public void DragCard()
    {
        OnDragCard?.Invoke(this, EventArgs.Empty);
        
        // A drag always collapses the hand, even one already shrunk, which restarts the shrink
        // tweens and notifies handResetSection again.
        ShrinkInCards();
    }

    public void NoLongerDragCard()
    {
        OnNoLongerDragCard?.Invoke(this, EventArgs.Empty);
    }
    
    #endregion
}
