/*
 * Drives the on-screen look of one card that follows a logical Slot. Initialize binds the slot,
 * parents the visual under a card holder child chosen by card type and owner, sets up the sprite
 * and curve, and subscribes to the slot's pointer and drag events. Update does nothing until
 * Initialize has finished. After that, each frame it computes a hand-curve offset, eases position
 * toward the slot, derives a sway rotation from lag behind the slot, and applies tilt to
 * tiltParent. The inHand flag, set by GetDrawn or ChangeState, decides which tilt rule applies and
 * turns off press scaling.
 */
using System;
using DG.Tweening;
using EditorAttributes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CardVisual : MonoBehaviour
{
    public bool isPlayer;
    public bool isChampion;
    /// <summary>
    /// Guards Update: stays false until Initialize has wired slot, curve and events, so no
    /// per-frame motion runs on a half-set-up card.
    /// </summary>
    private bool initialized = false;

    [SerializeField] public bool inHand;
    
    [Header("Parents, Slots, Visuals")] 
    [SerializeField] private bool hide;

    [SerializeField] [HideField(nameof(hide))]
    private Slot slot;

    [SerializeField] [HideField(nameof(hide))]
    private CardSprite cardSprite;

    [SerializeField] [HideField(nameof(hide))]
    public RectTransform shadow;

    [SerializeField] [HideField(nameof(hide))]
    private RectTransform shakeParent;

    [SerializeField] [HideField(nameof(hide))]
    private RectTransform tiltParent;

    [Header("Follow, Rotation, Tilt values")]
    [SerializeField]
    private bool hideValue;

    [SerializeField] [HideField(nameof(hideValue))]
    private float followSpeed;

    [SerializeField] [HideField(nameof(hideValue))]
    private float rotationAmount;

    [SerializeField] [HideField(nameof(hideValue))]
    private float rotationSpeed;

    [SerializeField] [HideField(nameof(hideValue))]
    private float tiltSpeed;

    /// <summary>
    /// Amplitude and scale of the idle wobble in CardTilt; TurnCardTiltOn restores these values and
    /// TurnCardTiltOff zeroes both, which Awake does at start.
    /// </summary>
    private float manualTiltAmount = 15f;
    private float tiltModifier = 0.45f;

    [Header("Curve settings")] 
    [SerializeField] 
    private CurveParameters playerCurve;
    
    [SerializeField] 
    private CurveParameters opponentCurve;
    
    /// <summary>
    /// Active curve, replaced in InitVisual by playerCurve or opponentCurve according to the card
    /// owner.
    /// </summary>
    [SerializeField]
    private CurveParameters curve;


    [Header("Private variables for movement (Slot)")]
    private Vector3 movementDelta;
    
    private Vector3 rotationDelta;

    private float curveYOffset;

    private float curveRotationOffset;

    private Canvas canvas;
    [SerializeField]
    private float scaleEnter;
    [SerializeField]
    private float scaleExit;
    

    [ButtonField(nameof(FlipCard))] [SerializeField]
    private EditorAttributes.Void flipCard;

    public Slot Slot()
    {
        return slot;
    }

    private void Awake()
    {
        initialized = false;
        inHand = false;
        canvas = GetComponent<Canvas>();
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        TurnCardTiltOff();
    }

    public async void Initialize(Slot slot)
    {
        
        this.slot = slot;
        // isPlayer and isChampion are read from the slot's card data, so slot.card must already be
        // set when this is called.
        isPlayer = slot.card.GetCardData().isPlayer;
        isChampion = slot.card.GetCardData().cardType == Cards.TypeOfCard.Hero ;
        // Order matters: InitVisual names the card from its sibling index, which the reparenting
        // in InitTransform has just set, and initialized is raised only after events are bound.
        InitTransform();
        InitVisual();
        InitEvents();

        initialized = true;
    }

    private void InitTransform()
    {
        Transform cardholderCategory = null;

        // Heroes go under the holder's first child, while Spell and Num cards both go under the
        // second child; any other type leaves the category null, so SetParent moves the card to
        // the scene root.
        switch (slot.card.GetCardData().cardType)
        {
            case Cards.TypeOfCard.Hero:
                cardholderCategory = isPlayer ? CardHolderManager.Instance.playerCardManager.cardHolder.transform.GetChild(0).transform
                    : CardHolderManager.Instance.opponentCardManager.cardHolder.transform.GetChild(0).transform;
                break;
            case Cards.TypeOfCard.Spell:
                cardholderCategory = isPlayer ? CardHolderManager.Instance.playerCardManager.cardHolder.transform.GetChild(1).transform
                    : CardHolderManager.Instance.opponentCardManager.cardHolder.transform.GetChild(1).transform;
                break;
            case Cards.TypeOfCard.Num:
                cardholderCategory = isPlayer ? CardHolderManager.Instance.playerCardManager.cardHolder.transform.GetChild(1).transform
                    : CardHolderManager.Instance.opponentCardManager.cardHolder.transform.GetChild(1).transform;
                break;
        }

        // Jumps to the slot's x and y but keeps its own z, so the card starts at its slot instead
        // of easing in from elsewhere.
        transform.position = new Vector3(slot.transform.position.x, slot.transform.position.y, transform.position.z);
        transform.SetParent(cardholderCategory);
        transform.localScale = Vector3.one;

    }

    private void InitVisual()
    {
        cardSprite.Initialize(this);

        name = string.Format("Card_{0}_{1}", transform.GetSiblingIndex() + 1, slot.card.GetCardData().cardType.ToString());
        curve = isPlayer ? playerCurve : opponentCurve;
    }

    private void InitEvents()
    {
        slot.OnPointerClickEvent.AddListener(PointerClick);
        slot.OnDragEvent.AddListener(Drag);
        slot.OnBeginDragEvent.AddListener(BeginDrag);
        slot.OnEndDragEvent.AddListener(EndDrag);
        slot.OnChangeParent.AddListener(Slot_OnGetDroppedToNewSlot);
        slot.OnSlotGoDown.AddListener(OnSlotGoDown);
        slot.OnPointerDownEvent.AddListener(PointerDown);
        slot.OnPointerUpEvent.AddListener(PointerUp);
    }

    /// <summary>
    /// true pushes the shadow 20 units along local z while dragging; false puts it back at the
    /// card's origin.
    /// </summary>
    public void ChangeShadowOffset(bool change)
    {
        if (change)
        {
            shadow.transform.localPosition = Vector3.forward * 20;
        }

        else
        {
            shadow.transform.localPosition = Vector3.zero;
        }
    }

    void PointerDown(Slot slot)
    {
        // Press scaling applies only to cards on the board, not in hand; champions use the
        // inspector-set scaleEnter and scaleExit, other cards fixed 1.05 and 0.9.
        if (inHand) return;
        
        if (isChampion)
        {
            transform.DOScale(scaleEnter, 0.15f)
                .SetEase(Ease.OutBack);
        }
        else
            transform.DOScale(1.05f, 0.15f)
                .SetEase(Ease.OutBack);

    }

    void PointerUp(Slot slot)
    {
        if (inHand) return;
        if (isChampion)
        {
            transform.DOScale(scaleExit, 0.15f)
                .SetEase(Ease.OutBack);
        }
        else
            transform.DOScale(0.9f, 0.15f)
                .SetEase(Ease.OutBack);

    }
    
    /// <summary>
    /// Marks the card as held, brings it in front of its siblings, enlarges it to 1.35, tips
    /// tiltParent back 10 degrees on x and hides the shadow; only the player's own cards are
    /// flipped.
    /// </summary>
    public void GetDrawn()
    {
        inHand = true;
        transform.SetAsLastSibling();
        transform.DOScale(1.35f, 0.1f);
        tiltParent.DOLocalRotate(new Vector3(-10, 0, 0), 0.25f);
        TurnOffShadow();

        if (isPlayer) 
        {
            FlipCard();
        }
    }

    private void Update()
    {
        if (!initialized || slot == null) return;
        // Positioning runs first because FollowSlot and CardTilt read the offsets it stores.
        Positioning();
        FollowSlot();
        FollowRotation();
        CardTilt();
    }

    private void Positioning()
    {
        // The lift grows with the sibling count and is zeroed below five: with 4 cards it is 0,
        // with 6 it is the curve value at the scaled position times 6.
        curveYOffset = curve.positioning.Evaluate(slot.NormalizedPosition() * curve.positioningInfluence) * slot.SiblingAmount();
        curveYOffset = slot.SiblingAmount() < 5 ? 0 : curveYOffset;
        curveRotationOffset = curve.rotation.Evaluate(slot.NormalizedPosition());
    }

    private void FollowSlot()
    {
        // While dragging, the curve lift is dropped so the card tracks the slot exactly.
        Vector3 curveOffset = Vector3.up * (slot.IsDragging() ? 0 : curveYOffset);
        
        // Frame-rate scaled easing: with followSpeed 20 at 60 fps the factor is about 0.33, so a
        // third of the remaining gap closes each frame; a factor of 1 or more snaps straight to
        // the target.
        float xPos = Mathf.Lerp(transform.position.x, slot.transform.position.x, followSpeed * Time.deltaTime);
        float yPos = Mathf.Lerp(transform.position.y, slot.transform.position.y + curveOffset.y, followSpeed * Time.deltaTime);

        transform.position = new Vector3(xPos, yPos, transform.position.z);
    }

    private void FollowRotation()
    {
        // The card's lag behind the slot is smoothed, scaled by rotationAmount and smoothed again;
        // its x component becomes the z roll, clamped to ±60 degrees, so horizontal movement sways
        // the card.
        Vector3 movement = transform.position - slot.transform.position;
        movementDelta = Vector3.Lerp(movementDelta, movement, 25 * Time.deltaTime);
        Vector3 movementRotation = movementDelta * rotationAmount;
        rotationDelta = Vector3.Lerp(rotationDelta, movementRotation, rotationSpeed * Time.deltaTime);
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, Mathf.Clamp(rotationDelta.x, -60, 60));
    }

    private void CardTilt()
    {
        float tilt_x;
        float tilt_y;
        float tilt_z = 0;

        // At rest the roll target fans cards by their curve position times rotationInfluence and
        // sibling count; while dragging the target is tiltParent's current roll, so the roll holds
        // still.
        if (!slot.IsDragging())
        {
            tilt_z = isPlayer ?
                        curveRotationOffset * (curve.rotationInfluence * slot.SiblingAmount())
                    : //opponent
                        curveRotationOffset * (curve.rotationInfluence * slot.SiblingAmount());
        }
        else
        {
            
           tilt_z = isPlayer ?
                tiltParent.eulerAngles.z
            : //opponent
                (tiltParent.eulerAngles.z);
        }

        // Sin and cos of time trace a slow circular wobble; with the defaults the peak is 0.45 ×
        // 15 ≈ 6.75 degrees, and it is zero after TurnCardTiltOff.
        var newTilt_X = Mathf.Sin(Time.time + 1) * tiltModifier;
        var newTilt_Y = Mathf.Cos(Time.time + 1) * tiltModifier;
        tilt_x = Mathf.LerpAngle(tiltParent.eulerAngles.x, 0 + (newTilt_X * manualTiltAmount), tiltSpeed * Time.deltaTime);
        tilt_y = Mathf.LerpAngle(tiltParent.eulerAngles.y, 0 + (newTilt_Y * manualTiltAmount), tiltSpeed * Time.deltaTime);

        tilt_z = Mathf.LerpAngle(tiltParent.eulerAngles.z, tilt_z, (tiltSpeed / 2) * Time.deltaTime);


        // Three cases: on the board only the wobble is applied, with the card's own roll; while
        // dragging the card's rotation is copied; in hand, x follows the camera tilt and z eases
        // toward the fan angle.
        if (!inHand)
        {
            tiltParent.eulerAngles = new Vector3(tilt_x, tilt_y, transform.eulerAngles.z);
        }
        
        
        else if (slot.IsDragging()) // is dragging
        {
            tiltParent.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z);
            
        }
        else // in Hand
        {
            tiltParent.eulerAngles = new Vector3(CameraMovement.CameraTiltX(), transform.eulerAngles.y, tilt_z);
        }
    }
    
    public void TurnCardTiltOn()
    {
        manualTiltAmount = 15f;
        tiltModifier = 0.45f;

    }

    public void TurnCardTiltOff()
    {
        manualTiltAmount = 0f;
        tiltModifier = 0f;
    }

    public void FlipCard()
    {
        cardSprite.Flip();
    }

    public void TurnOnShadow()
    {
        shadow.gameObject.SetActive(true);
    }

    public void TurnOffShadow()
    {
        shadow.gameObject.SetActive(false);
    }

    private void PointerClick(Slot slot)
    {
    }

    public void Slot_GetSelected()
    {
    }

    public void Slot_GetDeselected()
    {
    }

    void OnSlotGoDown(Slot slot)
    {
    }

    private void Drag(Slot slot)
    {
        // Keeps the dragged card drawn above its siblings.
        transform.SetAsLastSibling();
    }

    private void BeginDrag(Slot slot)
    {
        TurnOnShadow();
        ChangeShadowOffset(true);
    }

    private void EndDrag(Slot slot)
    {
        TurnOffShadow();
        ChangeShadowOffset(false);
        // Raises the slot's parent among its own siblings after release.
        slot.transform.parent.SetAsLastSibling();
    }

    private void Slot_OnGetDroppedToNewSlot(Slot slot)
    {
        // A card dropped into a new slot is moved to the back of its siblings and its shadow is
        // hidden.
        transform.SetAsFirstSibling();
        TurnOffShadow();
    }

    /// <summary>
    /// Integer arguments overwrite the inspector floats that FollowSlot and FollowRotation read
    /// every frame.
    /// </summary>
    public void ChangeFollowSpeed(int amount)
    {
        followSpeed = amount;
    }

    public void ChangeRotationAmount(int amount)
    {
        rotationAmount = amount;
    }

    public void ChangeState(bool hand)
    {
        inHand = hand;
    }

    public void SetAsLastSibling()
    {
        transform.SetAsLastSibling();
    }

    public void ChangeOverrideSorting(bool overrideSorting)
    {
        // Uses the Canvas fetched in Awake; when true, this card sorts independently of its parent
        // canvas.
        canvas.overrideSorting = overrideSorting;
    }

    public CardSprite CardSprite()
    {
        return cardSprite;
    }

    public RectTransform TiltParent()
    {
        return tiltParent;
    }

    private void ResetScale()
    {
        transform.DOScale(Vector3.one, 0.15f).SetEase(Ease.OutBack);
    }
}
