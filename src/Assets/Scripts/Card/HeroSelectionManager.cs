/*
 * Tracks a player's hero picks: each pick fills the first free display slot and records the hero
 * asset both here and in the player deck manager's list, and removal drops it from both. Selection
 * counts as unavailable once five slots are filled, and Confirm hides the panel only when exactly
 * five assets are recorded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class HeroSelectionManager : MonoBehaviour
{
    public static HeroSelectionManager Instance { get; private set; }

    public SelectedHero[] selectedHeroes;
    public List<CardScriptableObjects> cardScriptableObjectsList;

    private CanvasGroup canvasGroup;

    void Awake()
    {
        Instance = this;
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void SelectHero(SelectingHero selectingHero)
    {
        // If every slot is already selected, the loop finds nothing and the pick leaves both lists
        // untouched.
        foreach (var hero in selectedHeroes)
        {
            if (!hero.isSelected)
            {
                hero.SelectHero(selectingHero);

                cardScriptableObjectsList.Add(selectingHero.cardScriptableObjects);
                PlayerDeckManager.Instance.cardScriptableObjectsList.Add(selectingHero.cardScriptableObjects);
                break;
            }
        }
    }

    public bool ThereAreAvailableSelectedHero()
    {
        int count = 0;

        foreach (var hero in selectedHeroes)
        {
            if (hero.isSelected)
            {
                count++;
            }
        }

        if (count == 5)
        {
            return false;
        }
        return true;
    }

    public void ResetSelection(CardScriptableObjects cardScriptableObjects)
    {
        // List.Remove drops only the first matching asset from each list.
        cardScriptableObjectsList.Remove(cardScriptableObjects);
        PlayerDeckManager.Instance.cardScriptableObjectsList.Remove(cardScriptableObjects);
    }

    public void Confirm()
    {
        if (cardScriptableObjectsList.Count != 5)
            return;

        Hide();
    }
    public void Show()
    {
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }
    public void Hide()
    {
        // Zero alpha alone would leave the panel clickable, so interaction and raycast blocking
        // are switched off too.
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }
}
