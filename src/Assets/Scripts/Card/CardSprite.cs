/*
 * Drives the on-screen face of one card: which of two images, front or back, is visible, a health
 * label and side number for heroes, a trait label for number cards, a border glow, and DOTween
 * flip, drop and scale animations. Initialize reads the card's data through CardVisual and its
 * Slot, loads the front sprite from Resources and lays out the labels. Flip and RevealOpponentCard
 * turn the card over and swap the visible image partway through the turn. Awake must run before
 * Initialize, since it caches the Image, RectTransform and Canvas.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using EditorAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CardSprite : MonoBehaviour
{
    [SerializeField] private bool isChampion;
    [SerializeField] private bool isPlayer;

    [Header("Card Face And Back Face")]

    private Image cardImage;
    [SerializeField] private Image backImage;
    private RectTransform rectTransform;
    [SerializeField] private Image border;
    private Canvas canvas;

    [SerializeField] private TextMeshProUGUI healthText;
    [SerializeField] private TextMeshProUGUI numberCardTrait;
    [SerializeField] private TextMeshProUGUI subText;

    private float pointerEnterValue;
    /// <summary>
    /// EditorAttributes draws an inspector button that calls Flip; the Void field exists only to
    /// carry the attribute.
    /// </summary>
    [ButtonField("Flip", "", 18)]
    [SerializeField] private Void test;
    private void Awake()
    {
        canvas = GetComponent<Canvas>();
        cardImage = GetComponent<Image>();
        rectTransform = GetComponent<RectTransform>(); 

        // Champion cards start face up; all others start with the back image showing until
        // flipped.
        if (isChampion)
        {
            cardImage.enabled = true;
            backImage.enabled = false;
        }
        else
        {
            cardImage.enabled = false;
            backImage.enabled = true;
        }
    }
    /// <summary>
    /// Zero or negative health hides the label and clears the side number; any positive value is
    /// written into the label.
    /// </summary>
    public void Hero_OnTakeDamage(int health)
    {
        if(health <= 0)
        {
            healthText.gameObject.SetActive(false);
            HideSubText();
        }else
            healthText.text = health.ToString();
    }
    /// <summary>
    /// A nonzero value moves the health label to the top-left anchor, 17 units right, so it sits
    /// beside the side number; zero clears the number and returns the label to top-centre, the same
    /// layout Initialize gives heroes.
    /// </summary>
    public void ShowSubText(int value)
    {
        healthText.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
        healthText.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
        healthText.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
        healthText.GetComponent<RectTransform>().anchoredPosition = new Vector2(17, 20.8f);

        subText.text = value.ToString();
        if(value == 0)
        {

            subText.text = "";
            healthText.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 1);
            healthText.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 1);
            healthText.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            healthText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 20.8f);
        }
    }
    private void HideSubText()
    {
        subText.text = "";
    }
    public async void Initialize(CardVisual cardVisual)
    {
        isPlayer = cardVisual.isPlayer;
        healthText.gameObject.SetActive(false);
        var cardType = cardVisual.Slot().card.GetCardData().cardType;
        var cardName = cardVisual.Slot().card.GetCardData().name;
        // Only heroes get a visible health label, centred at the top and set from cardData.health.
        if (cardVisual.Slot().card.GetCardData().cardType == Cards.TypeOfCard.Hero )
        {
            healthText.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 1);
            healthText.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 1);
            healthText.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            healthText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 20.8f);
            healthText.gameObject.SetActive(true);
            healthText.text = cardVisual.Slot().card.cardData.health.ToString();
        }

        string prefix = "";
        string spriteString = "";

        numberCardTrait.text = "";
        // Builds a Resources path per card type: heroes and spells use their card name, and number
        // cards append their power to the Number_Cards prefix. Any other type leaves the path
        // empty.
        switch (cardType)
        {
            case Cards.TypeOfCard.Hero:
                prefix = "Hero_Cards/";
                spriteString = prefix + cardName;
                // Heroes are turned face up right away; other cards stay on their back until
                // something reveals them.
                Flip();
                break;
            case Cards.TypeOfCard.Num:
                prefix = "Number_Cards/JALDALIX-card-";
                int power = cardVisual.Slot().card.GetCardData().power;
                spriteString = prefix + power;

                // Shows the first element of the card's trait collection; indexing [0] throws if
                // that collection is empty.
                numberCardTrait.text = cardVisual.Slot().card.GetCardData().trait[0].ToString();                
                break;
            case Cards.TypeOfCard.Spell:
                prefix = "Spell_Cards/";
                spriteString = prefix + cardName;

                break;
        }
        HideGlow();
        cardImage.sprite = Resources.Load<Sprite>(spriteString);
        subText.text = "";
    }

    /// <summary>
    /// Plays a two-step drop animation. Over 0.45 s it moves by an offset chosen from childIndex
    /// (0, 1 or 2; any other index moves nothing) while scaling to firstScale. Over the next 0.125
    /// s it returns the anchor to zero and the scale to 1.
    /// </summary>
    public void Slot_OnGetDropped(int childIndex, float firstScale)
    {
        StartCoroutine(DoAnimation());
        IEnumerator DoAnimation()
        {
            var topPosition = new Vector3(0, -50, -50);
            var leftPosition = new Vector2(20, -50);
            var rightPosition = new Vector2(35, -50);
            Vector2 offset = Vector2.zero;
            switch (childIndex)
            {
                case 0:
                    // topPosition is a Vector3 but offset is a Vector2, so its z of -50 is
                    // dropped.
                    offset = topPosition;
                    break;
                case 1:
                    offset = leftPosition;
                    break;
                case 2:
                    offset = rightPosition;
                    break;
            }
            rectTransform.DOAnchorPos(offset, 0.45f).SetRelative().SetEase(Ease.InOutSine);
            this.transform.DOScale(firstScale, 0.45f).SetEase(Ease.InOutSine);

            yield return new WaitForSeconds(0.45f);

            rectTransform.DOAnchorPos(Vector2.zero, 0.125f).SetEase(Ease.OutSine);
            this.transform.DOScale(1f, 0.125f).SetEase(Ease.OutSine);
        }
    }

    public void Flip()
    {
        int endRotation = 0;
        bool flippedFace = true;
        int currentRotation = (int)this.transform.eulerAngles.y;
        if (currentRotation == 180)
        {
            endRotation = 0;
            flippedFace = true;
        }
        else
        {
            endRotation = 180;
            flippedFace = false;
        }
        Vector3 endValue = Vector3.up * endRotation;
        StartCoroutine(DoAnimation(endValue, flippedFace));
    }

    /// <summary>
    /// Always turns a further 180 degrees relative to the current rotation over 0.25 s. At 0.115 s,
    /// when the card is close to edge-on, it makes the trait text opaque and swaps which image is
    /// enabled, so the face change is barely visible.
    /// </summary>
    IEnumerator DoAnimation(Vector3 endValue, bool flippedFace)
    {
        transform.DOLocalRotate(Vector3.up * 180, 0.25f).SetRelative();
        yield return new WaitForSeconds(0.115f);
        SetTextAlpha(true);
        ChangeSprite();
    }
    private void SetTextAlpha(bool show)
    {
        if (show)
        {
            numberCardTrait.color = new Color32(79, 99, 103, 255);
        }
        else
            numberCardTrait.color = new Color32(79, 99, 103, 0);
    }

    /// <summary>
    /// Flips only cards whose own data marks them as the opponent's, and only number cards and
    /// Burst spells; heroes and other spells are left as they are.
    /// </summary>
    public void RevealOpponentCard(Card card)
    {
        switch (card.GetCardData().cardType)
        {
            case Cards.TypeOfCard.Num:
                if (card.GetCardData().isPlayer == true)
                    return;

                Flip();
                break;

            case Cards.TypeOfCard.Spell:
                if (card.GetCardData().spellType != Cards.SpellType.Burst)
                    return;
                if (card.GetCardData().isPlayer == true)
                    return;
                Flip();
                break;
        }
    }

    public void ShowGlow()
    {
        border.enabled = true;
    }

    public void HideGlow()
    {
        border.enabled = false;
    }
    /// <summary>
    /// Awake enables exactly one of the two images and this method toggles both together, so
    /// exactly one stays visible after each call.
    /// </summary>
    private void ChangeSprite()
    {
        if (cardImage.enabled)
        {
            cardImage.enabled = false;
            backImage.enabled = true;
        }
        else
        {
            cardImage.enabled = true;
            backImage.enabled = false;
        }
    }

    /// <summary>
    /// With tween the scale eases to amount over duration; without it the scale jumps there at
    /// once.
    /// </summary>
    public void ChangeScale(float amount, float duration, bool tween, Ease ease)
    {
        if (tween)
        {
            transform.DOScale((Vector3.one * amount), duration).SetEase(ease);
        }
        else
            transform.localScale = Vector3.one * amount;
    }
    public void OverrideSorting(bool overrideSorting)
    {
        canvas.overrideSorting = overrideSorting;
    }
    public Sprite GetSprite()
    {
        return cardImage.sprite;
    }
}
