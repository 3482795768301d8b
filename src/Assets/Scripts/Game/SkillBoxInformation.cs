/*
 * Fills one skill box with a card's skill text and sizes the box to fit. SetSkill picks the text
 * by card type and this box's SkillType, and hides the box through its CanvasGroup when a hero's
 * skill string is empty. It then grows the box's height for each wrapped line.
 * ShowSkillWhenChoosing instead shows whichever skill CardHolderManager currently allows. Awake
 * must run first to cache the CanvasGroup and RectTransform.
 */
using Cards;
using TMPro;
using UnityEngine;

public class SkillBoxInformation : MonoBehaviour
{
    private enum SkillType
    {
        Main,
        Sub
    }

    [SerializeField] private SkillType skillType;
    [SerializeField] private TextMeshProUGUI contentText;

    private CanvasGroup canvasGroup;
    private RectTransform rectTransform;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        rectTransform = GetComponent<RectTransform>();

        contentText.ForceMeshUpdate();
    }

    /// <summary>
    /// A hero shows its main skill if allowed, otherwise its sub skill. A hero with neither skill
    /// allowed, and any non-hero card, falls through to the spell text.
    /// </summary>
    public void ShowSkillWhenChoosing(CardData cardData)
    {
        if (cardData.cardType == TypeOfCard.Hero)
        {
            if (CardHolderManager.Instance.CanUseMainSkill())
            {
                contentText.text = "Main skill: " + cardData.mainSkill;
                return;
            }

            if (CardHolderManager.Instance.CanUseSubSkill())
            {
                contentText.text = "Sub skill: " + cardData.subSkill;
                return;
            }
        }

        contentText.text = "Spell: " + cardData.spellSkill;
    }

    public void SetSkill(CardData cardData)
    {
        if (cardData.cardType == TypeOfCard.Hero)
        {
            switch (skillType)
            {
                case SkillType.Main:
                    contentText.text = "Main skill: " + cardData.mainSkill;
                    // An empty skill string still sets the label, but the box goes to alpha 0 and
                    // so is not seen.
                    if (cardData.mainSkill == "")
                    {
                        ShowUnusable();
                    }
                    else
                    {
                        ShowUsable();
                    }

                    break;
                case SkillType.Sub:
                    contentText.text = "Sub skill: " + cardData.subSkill;
                    if (cardData.subSkill == "")
                    {
                        ShowUnusable();
                    }
                    else
                    {
                        ShowUsable();
                    }

                    break;
                default:
                    break;
            }
        }
        else
        {
            ShowUsable();
            contentText.text = "Spell: " + cardData.spellSkill;
        }

        AdjustTextHeight();
    }

    private void AdjustTextHeight()
    {
        // The mesh must be rebuilt first so that textInfo.lineCount reflects the text just
        // assigned.
        contentText.ForceMeshUpdate();
        int lineCount = contentText.textInfo.lineCount;

        // Each line past the first adds 50 units to the 110 base height, e.g. three lines give 110
        // + 100 = 210. The width stays at 510, and zero or one line keeps the base height.
        float linePadding = (lineCount - 1) * 50;

        if (lineCount > 1)
        {
            rectTransform.sizeDelta = new Vector2(510, 110 + linePadding);
        }
        else
        {
            rectTransform.sizeDelta = new Vector2(510, 110);
        }
    }

    public void ShowUsable()
    {
        canvasGroup.alpha = 1.0f;
    }

    public void ShowUnusable()
    {
        canvasGroup.alpha = 0.0f;
    }
}
