/*
 * Turns a card's invisible UI slot into the input handle for that card. Pointer and drag callbacks
 * re-broadcast themselves as UnityEvents. Update pulls the slot toward the mouse while it is
 * dragged. A drop on the deal section plays the card into the spell or number holder, then reports
 * the placement to the server. An opponent's placement arrives through the card manager and
 * replays the same animation with a face reveal. The image's raycastTarget is the shared switch
 * that lets drops and skill prompts see past slots. Awake and Start cache scene references, and
 * Initialize must run before the slot is used.
 */
using DG.Tweening;
using EditorAttributes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using static ExtensionMethods;

public class Slot : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerMoveHandler, IPointerDownHandler, IPointerUpHandler
{
    #region DECLARATIONS
    [Header("Card Logic & Visual Scripts")]
    public CardVisual cardVisual;
    public Card card;

    [SerializeField]
    bool isChampion;
    public bool isPlayer;

    Image image;
    RectTransform rectTransform;
    /// <summary>
    /// Container RectTransform that holds this slot. Draw, placement and death move and reparent it
    /// as a unit, while rectTransform is the slot's offset inside it.
    /// </summary>
    RectTransform parent;

    [SerializeField]
    bool selected;
    bool isDragging;

    /// <summary>
    /// Forced true in Awake and changed through SetUseEventSystem. Pointer down and up do not check
    /// it.
    /// </summary>
    [SerializeField]
    bool canUseEventSystem;

    [HideInInspector]
    public UnityEvent<Slot> OnPointerMoveEvent;
    [HideInInspector]
    public UnityEvent<Slot> OnPointerClickEvent;

    [HideInInspector]
    public UnityEvent<Slot> OnPointerEnterEvent;
    [HideInInspector]
    public UnityEvent<Slot> OnPointerExitEvent;
    [HideInInspector]
    public UnityEvent<Slot> OnDragEvent;
    [HideInInspector]
    public UnityEvent<Slot> OnEndDragEvent;
    [HideInInspector]
    public UnityEvent<Slot> OnBeginDragEvent;

    [HideInInspector]
    public UnityEvent<Slot> OnChangeParent;

    [HideInInspector]
    public UnityEvent<Slot> OnSlotGoDown;

    [HideInInspector]
    public UnityEvent<Slot> OnPointerDownEvent;

    [HideInInspector]
    public UnityEvent<Slot> OnPointerUpEvent;

    float pointerDownTime;
    float pointerUpTime;
    [HideInInspector]
    public bool wasDragged;
    /// <summary>
    /// Upper bound, in world units per second, on how fast the slot follows the cursor.
    /// </summary>
    readonly float mainVelocity = 350;

    public Camera cardCamera;
    #endregion

    public bool canClick = true;

    public bool GetCombatState() => selected;

    private void Awake()
    {
        image = GetComponent<Image>();
        rectTransform = GetComponent<RectTransform>();
        // Requires a parent with a RectTransform; without one, transform.parent is null and this
        // line throws.
        parent = transform.parent.GetComponent<RectTransform>();

        canUseEventSystem = true;
        card = GetComponent<Card>();
    }

    private void Start()
    {
        // Skill prompts turn off raycasts on unselected slots, and the matching done event turns
        // them back on.
        PlaySceneManager.Instance.OnAskPlayerUsingSkill += PlaySceneManager_OnAskPlayerUsingSkill;
        PlaySceneManager.Instance.OnDoneAskingPlayer += PlaySceneManager_OnDoneAskingPlayerUsingSkill;

        cardCamera = GameObject.Find("Card_Camera").GetComponent<Camera>();
    }

    #region INITIALIZATION
    /// <summary>
    /// Card is fetched first because InitEvents reads card.cardData, and the visual is created last
    /// so it receives a fully set-up slot.
    /// </summary>
    public void Initialize()
    {
        card = GetComponent<Card>();
        InitTransform();
        InitEvents();
        InitCardVisual();
    }

    private void PlaySceneManager_OnAskPlayerUsingSkill(object sender, System.EventArgs e)
    {
        if (!selected)
        {
            image.raycastTarget = false;
        }
    }

    private void PlaySceneManager_OnDoneAskingPlayerUsingSkill(object sender, System.EventArgs e)
    {
        image.raycastTarget = true;
    }

    void InitTransform()
    {
        // Centres the container's anchors and pivot so later anchored-position tweens to zero land
        // on the centre of whatever it is parented to.
        parent.sizeDelta = new Vector2(142, 180);
        parent.transform.localScale = Vector3.one;
        parent.anchorMax = (Vector2.one / 2);
        parent.anchorMin = (Vector2.one / 2);
        parent.pivot = (Vector2.one / 2);
    }

    void InitEvents()
    {
        // Only non-player cards in a networked game listen for opponent plays. The handler
        // unsubscribes after its first matching play.
        if (NakamaServer.Instance != null && !card.cardData.isPlayer)
        {
            GameManager.Instance.playerCardManager.OnOpponentPlayCard += CardManager_OnOpponentPlayCard;
        }

        CardHolderManager.Instance.playerHand.OnDragCard += SlotManager_OnDragCard;
        CardHolderManager.Instance.playerHand.OnNoLongerDragCard += SlotManager_OnEndDragCard;
    }

    void InitCardVisual()
    {
        // Spawned under the player card holder and placed on the slot's current position.
        cardVisual = Instantiate(cardVisual, CardHolderManager.Instance.playerCardManager.cardHolder);
        cardVisual.transform.position = transform.position;
        cardVisual.Initialize(this);
    }
    #endregion

    public void GetDrawn()
    {
        // Lifts the container two levels up, out of its current holder, before tweening it.
        parent.SetParent(parent.parent.parent);

        isPlayer = card.GetCardData().isPlayer;

        // Player cards slide to y = -228, opponent cards to +228, over half a second.
        float value = isPlayer ? -228 : 228;
        parent.DOAnchorPos(new Vector2(0, value), .5f).SetEase(Ease.OutExpo).OnComplete(() =>
        {
            transform.parent.SetParent(isPlayer ? CardHolderManager.Instance.playerHand.transform : CardHolderManager.Instance.opponentHand.transform);
            // Second-to-last position in the hand: with 5 children the index becomes 3.
            transform.parent.SetSiblingIndex(transform.parent.parent.childCount - 2);
            cardVisual.GetDrawn();
        });
    }

    private void SlotManager_OnDragCard(object sender, System.EventArgs eventArgs)
    {
        // The slot being dragged already switched its own raycast off in OnBeginDrag.
        if (isDragging) return;
        image.raycastTarget = false;
    }

    private void SlotManager_OnEndDragCard(object sender, System.EventArgs eventArgs)
    {
        image.raycastTarget = true;
    }

    private void Update()
    {
        if (isDragging)
        {
            Vector2 targetPos = (Vector2)cardCamera.ScreenToWorldPoint(Input.mousePosition);

            var dir = (targetPos - (Vector2)transform.position).normalized;
            // Speed is the smaller of mainVelocity and distance / deltaTime, so a step never
            // overshoots. With distance 2 and deltaTime 0.02, 100 < 350 and the slot lands exactly
            // on target. With distance 10, 500 is capped to 350, so it moves 7.
            var velocity = dir * Mathf.Min(mainVelocity, Vector2.Distance((Vector2)transform.position, targetPos) / Time.deltaTime);

            transform.Translate(velocity * Time.deltaTime);
        }
    }

    private void ClampPosition()
    {
        Vector2 screenBounds = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, Camera.main.transform.position.z));

        Vector3 pos = transform.position;
    }

    #region DRAG CURSOR
    public void OnBeginDrag(PointerEventData eventData)
    {
        Debug.Log("begin drag");
        wasDragged = true;
        if (!canUseEventSystem) return;
        if (isChampion) return;

        OnBeginDragEvent.Invoke(this);

        // Setting isDragging makes Update start following, and SetAsLastSibling draws the slot
        // above its siblings.
        isDragging = true;

        transform.SetAsLastSibling();

        // With raycasts off, the end-drag raycast reports what lies under the card instead of the
        // card itself. DragCard then tells every other slot to switch off too.
        image.raycastTarget = false;
        CardHolderManager.Instance.playerHand.DragCard();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!canUseEventSystem) return;
        if (isChampion) return;

        OnDragEvent.Invoke(this);

        if (eventData.pointerCurrentRaycast.gameObject?.name == "Hand_Section")
        {
            Debug.Log("dragging");
        }

        else if (eventData.pointerCurrentRaycast.gameObject?.name == "Card_Deal_Section")
        {
            Debug.Log("no");
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Debug.Log("end drag");

        wasDragged = false;

        if (!canUseEventSystem) return;
        if (isChampion) return;

        isDragging = false;

        // Raycasts are restored for the whole hand before listeners hear about the end of the
        // drag.
        image.raycastTarget = true;
        CardHolderManager.Instance.playerHand.NoLongerDragCard();

        OnEndDragEvent.Invoke(this);

        // The drop target is whatever UI object the pointer raycast hit at release, matched by
        // name.
        if (eventData.pointerCurrentRaycast.gameObject?.name == "Card_Deal_Section")
        {
            CardHolder newParent;

            // Spells go to the spell holder and every other type to the number holder. The holder
            // must have room and the turn phase must allow the type, or the slot snaps back.
            bool isSpell = card.GetCardData().cardType == Cards.TypeOfCard.Spell;
            newParent = isSpell ? CardHolderManager.Instance.spellCardHolder : CardHolderManager.Instance.numberCardHolder;

            bool isRightPhase = TurnManager.Instance.IsRightPhaseToPlayThisCard(card.GetCardData().cardType);
            if (!newParent.IsAvailable() || !isRightPhase)
            {
                Reset();
                return;
            }
            else
            {
                GetDroppedToNewParent_Client(newParent);
            }
        }
        else
        {
            Reset();
        }
    }

    /// <summary>
    /// Playability is the last gate. After it, the drop effect runs, the card joins the holder, the
    /// server is told, the card manager is notified and the placement animation starts.
    /// </summary>
    void GetDroppedToNewParent_Client(CardHolder newParent) //client-side
    {
        if (!card.CardIsPlayable())
        {
            Reset();
            return;
        }

        card.ExecuteWhenGetDropped(true);
        newParent.AddCard(card);

        if (NakamaServer.Instance != null)
        {
            // Records this side's holder name; the receiving client maps it to its own enemy
            // holder.
            card.GetCardData().parentName = newParent.name;
            NakamaServer.Instance.ServerRPC_PlaceCard(card.cardData);
        }

        GameManager.Instance.playerCardManager.CardManager_OnPlayCard();

        StartCoroutine(PlaceCard_Client(newParent));
    }

    /// <summary>
    /// Starts the animation before AddCard and passes false to ExecuteWhenGetDropped, unlike the
    /// client path.
    /// </summary>
    public void GetDroppedToNewParent_Server(CardHolder newParent) //server-side
    {
        StartCoroutine(PlaceCard_Server(newParent));

        card.ExecuteWhenGetDropped(false);
        newParent.AddCard(card);
    }

    /// <summary>
    /// Enlarges the card to 2x with a tilt, centred in the temp holder for 1 s. It then moves the
    /// card into the target holder and shrinks it back. OnChangeParent fires 0.4 s later, about 1.4
    /// s after the drop.
    /// </summary>
    IEnumerator PlaceCard_Client(CardHolder newParent)
    {
        cardVisual.ChangeState(false);
        cardVisual.ChangeOverrideSorting(true);
        cardVisual.transform.DOScale(2f, .25f).SetEase(Ease.OutBack);
        cardVisual.ChangeRotationAmount(20);

        parent.SetParent(CardHolderManager.Instance.playerCardManager.tempHolder);
        // Anchors are re-centred without moving the container, so the following tween to zero ends
        // at the temp holder's centre.
        AnchorModifier.SetAnchorsWithoutMoving(parent, Vector2.one / 2, Vector2.one / 2);
        parent.DOAnchorPos(Vector2.zero, .025f).SetEase(Ease.OutBack);
        rectTransform.DOAnchorPos(Vector2.zero, .025f).SetEase(Ease.OutBack);
        cardVisual.CardSprite().HideGlow();

        yield return new WaitForSeconds(1f);

        parent.SetParent(newParent.transform);
        cardVisual.TiltParent().DOLocalRotate(Vector3.zero, .25f);
        cardVisual.transform.DOScale(1f, .15f).SetEase(Ease.OutBack);
        cardVisual.ChangeOverrideSorting(false);

        yield return new WaitForSeconds(.4f);

        OnChangeParent?.Invoke(this);

        yield return null;
    }

    /// <summary>
    /// Same timeline as PlaceCard_Client, but the 1 s pause is split into 0.15 s and 0.85 s so the
    /// card face is revealed near the start.
    /// </summary>
    IEnumerator PlaceCard_Server(CardHolder newParent)
    {
        cardVisual.ChangeState(false);
        cardVisual.ChangeOverrideSorting(true);
        cardVisual.transform.DOScale(2f, .25f).SetEase(Ease.OutBack);
        cardVisual.ChangeRotationAmount(20);

        parent.SetParent(CardHolderManager.Instance.playerCardManager.tempHolder);
        AnchorModifier.SetAnchorsWithoutMoving(parent, Vector2.one / 2, Vector2.one / 2);
        parent.DOAnchorPos(Vector2.zero, .025f).SetEase(Ease.OutBack);
        rectTransform.DOAnchorPos(Vector2.zero, .025f).SetEase(Ease.OutBack);
        cardVisual.CardSprite().HideGlow();

        yield return new WaitForSeconds(.15f);

        cardVisual.CardSprite().RevealOpponentCard(card);

        yield return new WaitForSeconds(.85f);

        parent.SetParent(newParent.transform);
        cardVisual.TiltParent().DOLocalRotate(Vector3.zero, .25f);
        cardVisual.transform.DOScale(1f, .15f).SetEase(Ease.OutBack);
        cardVisual.ChangeOverrideSorting(false);

        yield return new WaitForSeconds(.4f);

        OnChangeParent?.Invoke(this);
    }
    #endregion

    #region POINTER CURSOR
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!canUseEventSystem) return;

        OnPointerEnterEvent.Invoke(this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!canUseEventSystem) return;

        OnPointerExitEvent.Invoke(this);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!canUseEventSystem) return;
        if (!isPlayer) return;
    }

    /// <summary>
    /// Toggles the champion between raised (35 local units up, registered as the combat hero) and
    /// lowered (back at zero, hero cleared).
    /// </summary>
    public void Select_Or_Deselect_HeroCard()
    {
        if (!canClick) return;
        if (!canUseEventSystem) return;
        if (!isChampion) return;

        if (!selected)
        {
            selected = true;
            transform.localPosition += Vector3.up * 35;
            OnPointerClickEvent.Invoke(this);
            CombatManager.Instance.SetPlayerHeroCard(card);
            return;
        }

        else
        {
            selected = false;
            transform.localPosition = Vector3.zero;
            OnSlotGoDown.Invoke(this);
            CombatManager.Instance.SetPlayerHeroCard(null);
            return;
        }
    }

    /// <summary>
    /// Guarded so repeated calls do not keep shifting the slot. The offset is 50 units opposite the
    /// visual's up vector, so an upright card moves down 50.
    /// </summary>
    public void GetSelected()
    {
        if (selected == true) return;

        selected = true;

        cardVisual.Slot_GetSelected();
        transform.localPosition += cardVisual.transform.up * -50;
    }

    /// <summary>
    /// Unguarded: always snaps back to the container centre, even if the slot was not selected.
    /// </summary>
    public void GetDeselected()
    {
        selected = false;

        cardVisual.Slot_GetDeselected();
        transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Acts only for a non-hero card whose id matches the played card. It returns early when the
    /// card's userID equals the first listed player's name.
    /// </summary>
    void CardManager_OnOpponentPlayCard(Cards.CardData cardData) //client-side
    {
        if (card.cardData.cardType == Cards.TypeOfCard.Hero) return;

        if (!(card.cardData.id == cardData.id))
        {
            return;
        }

        if (NakamaServer.Instance != null && card.GetCardData().userID == NakamaServer.Instance.playerList.players[0].playerName)
        {
            return;
        }

        // String.Replace swaps every "Player" in the name for "Enemy". An active object with the
        // resulting name must exist, or GetComponent is called on null.
        string newParentName = cardData.parentName.Replace("Player", "Enemy");

        CardHolder newParent = GameObject.Find(newParentName).GetComponent<CardHolder>();

        GetDroppedToNewParent_Server(newParent);

        // One-shot: once this card has been placed, later opponent plays are no longer checked.
        GameManager.Instance.playerCardManager.OnOpponentPlayCard -= CardManager_OnOpponentPlayCard;
    }

    #endregion

    #region DIE
    /// <summary>
    /// Inspector button that invokes Die.
    /// </summary>
    [ButtonField("Die", fontSize: 18), SerializeField] Void dieButton;
    public void Die()
    {
        StartCoroutine(Die_Co());
    }

    /// <summary>
    /// Flips the card, sets its follow speed to 20, then reparents the container to the owner's
    /// graveyard and tweens it to the graveyard's centre.
    /// </summary>
    IEnumerator Die_Co()
    {
        if(isChampion)
        {
            parent.GetComponent<Image>().enabled = false;
        }

        cardVisual.CardSprite().Flip();
        cardVisual.ChangeFollowSpeed(20);

        parent.SetParent(isPlayer ? PlaySceneManager.Instance.playerGraveyard : PlaySceneManager.Instance.opponentGraveyard);
        parent.DOAnchorPos(Vector2.zero, .05f).SetEase(Ease.OutElastic);

        yield return null;
    }

    #endregion

    /// <summary>
    /// When the container is tagged "Slot", returns how many other children its parent has;
    /// otherwise 0.
    /// </summary>
    public int SiblingAmount()
    {
        return transform.parent.CompareTag("Slot") ? (transform.parent.parent.childCount - 1) : 0;
    }

    public bool IsDragging() => isDragging;

    public void SetUseEventSystem(bool canUse) => canUseEventSystem = canUse;

    /// <summary>
    /// Maps the container's sibling index onto 0..1. For example, index 2 among 5 children gives
    /// max 4 and a result of 0.5.
    /// </summary>
    public float NormalizedPosition()
    {
        float pos = transform.parent.GetSiblingIndex();

        if (transform.parent.CompareTag("Slot"))
        {
            float max = transform.parent.parent.childCount - 1;

            return pos.Remap(0, max, 0, 1);
        }
        else
        {
            return 0;
        }
    }

    public void OnPointerMove(PointerEventData eventData)
    {
        if (!canUseEventSystem) return;
        if (isChampion) return;

        OnPointerMoveEvent.Invoke(this);
    }

    /// <summary>
    /// Fires regardless of canUseEventSystem or champion status.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        OnPointerDownEvent?.Invoke(this);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        OnPointerUpEvent?.Invoke(this);
    }

    /// <summary>
    /// Tweens the slot back to the container centre in 0.15 s. If the container sits in an object
    /// whose name contains "Hand", it is moved back to second-to-last among its siblings.
    /// </summary>
    private void Reset()
    {
        Debug.Log("reset");

        rectTransform.DOAnchorPos(Vector2.zero, .15f).SetEase(Ease.OutBack);

        if(transform.parent.parent.name.Contains("Hand"))
        {
            transform.parent.SetSiblingIndex(transform.parent.parent.childCount - 2);
        }
    }
}
