/*
 * Tracks the number cards the player has played this round. At each Draw phase it kills them all
 * and empties the list. HighCard6 and PairOf1 test combos against the traits of the player's
 * combat hero.
 */
using Cards;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class NumberSection : MonoBehaviour
{
    [SerializeField] public List<NumberCard> numberCards;

    private void Start()
    {
        TurnManager.Instance.OnPhaseChanged += KillPlayedNumberCardsWhenStartingNewRound;
    }

    private void OnDestroy()
    {
        TurnManager.Instance.OnPhaseChanged -= KillPlayedNumberCardsWhenStartingNewRound;
    }

    private async void KillPlayedNumberCardsWhenStartingNewRound(Phase phase)
    {
        if (phase != Phase.Draw) return;
        // Every Die call starts at once and they are awaited together. The list is cleared only
        // after all have finished, and an empty list completes immediately.
        Task[] task = new Task[numberCards.Count];
        for (int i = 0; i < numberCards.Count; i++)
        {
            task[i] = numberCards[i].Die();
        }

        await Task.WhenAll(task);
        numberCards.Clear();
    }

    /// <summary>
    /// True only for exactly one card of power 6 that shares a trait with the hero. For example,
    /// hero traits [A, B] and card traits [B] give true.
    /// </summary>
    public bool HighCard6()
    {
        List<Trait> traits = CombatManager.Instance.GetPlayerHeroCard().GetCardData().trait;
        if (numberCards.Count != 1) return false;
        if (numberCards[0].GetCardData().power != 6) return false;
        foreach (Trait trait in traits)
        {
            if (numberCards[0].GetCardData().trait.Contains(trait))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Needs exactly two cards, both of power 1, plus a single trait that appears on both cards and
    /// on the hero.
    /// </summary>
    public bool PairOf1()
    {
        List<Trait> traits = CombatManager.Instance.GetPlayerHeroCard().GetCardData().trait;
        if (numberCards.Count != 2) return false;
        
        if (numberCards[0].GetCardData().power == 1 && numberCards[1].GetCardData().power == 1)
        {
            foreach (Trait trait in traits)
            {
                if (numberCards[0].GetCardData().trait.Contains(trait)
                    && numberCards[1].GetCardData().trait.Contains(trait))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True once at least one number card is in the list; false again after the Draw-phase clear.
    /// </summary>
    public bool HasPlayedFirstCard()
    {
        if (numberCards.Count > 0)
        {
            return true;
        }
        return false;
    }
}
