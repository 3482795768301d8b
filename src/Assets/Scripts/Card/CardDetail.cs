/*
 * Shows a single card-detail panel, hidden and shown through a CanvasGroup's alpha, raycast and
 * interaction flags instead of by deactivating the object. Show fills in the name, element tint,
 * artwork taken from the card's CardSprite, and either spell text or the two skill boxes. Hide
 * blanks the panel and gives click and event-system input back to the last shown card's slot.
 * Awake must run first, since it sets Instance and caches the CanvasGroup.
 */
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Cards;

public class CardDetail : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last CardDetail to wake is the one other scripts reach, such as
    /// SpellCard on a long press.
    /// </summary>
    public static CardDetail Instance { get; private set; }

    [Header("Display Components")]
    [SerializeField] private Image cardElementImage;
    [SerializeField] private TextMeshProUGUI cardName;
    [SerializeField] private TextMeshProUGUI cardDescription;
    [Space]
    [SerializeField] private Image cardImage;
    [SerializeField] private SkillBoxInformation mainSkillBox;
    [SerializeField] private SkillBoxInformation subSkillBox;

    private Card selectedCard;
    private CanvasGroup canvasGroup;
    private void Awake()
    {
        Instance = this;
        canvasGroup = GetComponent<CanvasGroup>();
        Hide();
    }
    public void Show(Card card)
    {
        if (card == null)
            return;

        selectedCard = card;
       

        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
        canvasGroup.interactable = true;
        cardName.text = AddSpacesToPascalCase(card.GetCardData().name);
        cardElementImage.color = ElementColor(card.GetCardData());
        cardImage.sprite = selectedCard.slot.cardVisual.CardSprite().GetSprite();

        if(card.GetCardData().cardType == TypeOfCard.Spell)
        {
            cardDescription.text = card.GetCardData().spellSkill;
            mainSkillBox.ShowUnusable();
            subSkillBox.ShowUnusable();
        }
        else
        {
            cardDescription.text = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Etiam vitae elit dictum.";
            mainSkillBox.SetSkill(card.GetCardData());
            subSkillBox.SetSkill(card.GetCardData());
        }       
       
        
    }
    /// <summary>
    /// Maps the five named elements to fixed opaque colors; any other element value leaves the
    /// default Color32 with all channels zero, so the tinted image becomes fully transparent.
    /// </summary>
    private Color32 ElementColor(CardData cardData)
    {

        Color32 color = new();
        switch (cardData.element)
        {
            case Element.Fire:
                color = new Color32(216, 44, 0, 255);
                break;
            case Element.Rock:
                color = new Color32(58, 58, 58, 255);
                break;
            case Element.Water:
                color = new Color32(0, 123, 216, 255);
                break;
            case Element.Tree:
                color = new Color32(0, 135, 7, 255);
                break;
            case Element.Wood:
                color = new Color32(229, 181, 55, 255);
                break;
        }
        return color;

    }
    public static string AddSpacesToPascalCase(string text)
    {
        if (string.IsNullOrEmpty(text))
            return text;

        // Puts a space before every capital and trims the ends, e.g. "FireDragon" becomes " Fire
        // Dragon" then "Fire Dragon"; consecutive capitals are split too, so "HPBoost" becomes "H
        // P Boost".
        string result = Regex.Replace(text, "([A-Z])", " $1").Trim();
        if (text.Length > 0 && char.IsUpper(text[0]))
            result = result.TrimStart(); // Remove leading space if the first char is uppercase.

        return result;
    }
    public void Hide()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;
        // selectedCard is never cleared, so every later Hide turns the same slot's canClick and
        // event system back on until Show replaces the card; on the first Hide from Awake it is
        // null and nothing is touched.
        if (selectedCard == null)
            return;
        selectedCard.slot.canClick = true;
        selectedCard.slot.SetUseEventSystem(true);
    }
}
