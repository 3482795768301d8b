/*
 * Holds the current phase and whose turn it is, and broadcasts phase changes. ProgressToNextPhase
 * steps through the Phase enum cyclically, clears both sides' requirement flags and raises
 * OnPhaseChanged, which CombatManager, GameManager and HealthManager filter by phase. A turn is
 * handed over by sending a TurnData with isMyTurn set through NakamaServer. An incoming TurnData
 * replaces the local one and triggers phase-specific handling, such as selecting the opponent's
 * hero in pre-combat. It also decides whether a card type may be played in the current phase.
 */
using System;
using System.Threading.Tasks;
using Cards;
using UnityEngine;
using EventArgs = System.EventArgs;

public class TurnManager : MonoBehaviour
{
    /// <summary>
    /// Fetched from the same GameObject in Awake.
    /// </summary>
    [HideInInspector] public PhaseTransitionController phaseTransitionController;

    #region TurnDataValue

    [Header("Phase")]
    public Phase currentPhase;

    [Header("Turn Data (Opponent hero card,...)")]
    public TurnData turnData;

    [Space(20)]
    public CardData opponentSelectedHeroCardData;

    #endregion

    public static TurnManager Instance { get; private set; }

    public event Action<Phase> OnPhaseChanged;

    private void Awake()
    {
        transform.SetParent(null);
        DontDestroyOnLoad(transform.gameObject);
        Instance = this;
        phaseTransitionController = GetComponent<PhaseTransitionController>();

        // Each side starts without the turn until GetTurn or SetTurn gives it one.
        turnData.isMyTurn = false;
    }
    
    public async void ProgressToNextPhase()
    {
        Debug.Log("progress to next phase");
        // Relies on Phase values running 0 to N-1; with five values, for example, 4 + 1 = 5 and 5
        // % 5 wraps back to 0.
        currentPhase = (Phase) (((int) currentPhase + 1) % Enum.GetValues(typeof(Phase)).Length);

        // Flags are cleared before the event, so handlers that mark the new phase complete are not
        // undone.
        phaseTransitionController.ResetRequirement();

        OnPhaseChanged?.Invoke(currentPhase);
        // The text is the enum name plus " phase", e.g. "Draw phase".
        NotificationText.Instance.ShowNormal(new Notification(){description = currentPhase + " phase"});
    }

    public void SetTurn(bool turn)
    {
        turnData.isMyTurn = turn;
    }

    public delegate void PassTurnAutomaticallyDelegate();
    public event PassTurnAutomaticallyDelegate OnPassTurnAutomatically;
    public void PassTurnAutomatically()
    {
        OnPassTurnAutomatically?.Invoke();
    }

    /// <summary>
    /// The local flag is dropped before sending; with no server the method returns here, leaving
    /// the turn given up locally and OnPassTurn not raised.
    /// </summary>
    public async void PassTurn()
    {
        if (!turnData.isMyTurn) return;
        turnData.isMyTurn = false;

        // isMyTurn = true is from the receiver's point of view: it now holds the turn.
        TurnData sendTurnData = new TurnData()
        {
            isMyTurn = true
        };
            
        if(NakamaServer.Instance == null) return;
        await NakamaServer.Instance.ServerRPC_PassTurn(sendTurnData);
        
        OnPassTurn?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Replaces the whole TurnData, so opponentSelectedHeroData also comes from the sender.
    /// </summary>
    public void GetTurn(TurnData data)
    {
        turnData = data;
        HandleDataBasedOnPhase(currentPhase);
    }
    
    #region HeroCardData

    public async void PassOpponentSelectedHeroCardData(CardData cardData)
    {
        await NakamaServer.Instance.ServerRPC_PassSelectedHeroCardData(cardData);
    }

    public void GetOpponentSelectedHeroCardData(CardData cardData)
    {
        Debug.Log("Get opponent selected hero card data: " + cardData.name);
        opponentSelectedHeroCardData = cardData;
    }

    #endregion

    #region Event
    
    public event EventHandler OnGetTurn;
    public event EventHandler OnPassTurn;
    
    private async void HandleDataBasedOnPhase(Phase phase)
    {
        OnGetTurn?.Invoke(this, EventArgs.Empty);

        switch (phase)
        {
            case Phase.PreCombat:
                Debug.Log("Opponent selected card is: " + opponentSelectedHeroCardData.name);
                string opponentSelectedHeroCard = "HeroCard_Enemy_" + opponentSelectedHeroCardData.name;

                Debug.Log(opponentSelectedHeroCard);
                // GameObject.Find needs an active object named exactly HeroCard_Enemy_ plus the
                // card name; otherwise GetComponent is called on null and throws.
                HeroCard newSelectedHero = GameObject.Find(opponentSelectedHeroCard).GetComponent<HeroCard>();
                CombatManager.Instance.SetOpponentHeroCard(newSelectedHero);
                newSelectedHero.slot.GetSelected();

                break;
            case Phase.Effect:
                await Task.Delay(1000);

                break;
            case Phase.CombatCalculation:
                Debug.Log("combat");
                break;
        }
    }

    #endregion

    public bool IsMyTurn()
    {
        return turnData.isMyTurn;
    }

    /// <summary>
    /// The special case skips every phase check. Otherwise Num cards play only in NumberCard, Spell
    /// cards only in SpellCard, and any other type never.
    /// </summary>
    public bool IsRightPhaseToPlayThisCard(TypeOfCard cardType)
    {
        if (GameManager.Instance.isSpecialCase) return true;
        
        switch (cardType)
        {
            // The guarded cases come first so a wrong phase is caught before the unguarded Num and
            // Spell cases return true.
            case TypeOfCard.Num when currentPhase != Phase.NumberCard:
                return false;
            case TypeOfCard.Spell when currentPhase != Phase.SpellCard:
                return false;
            case TypeOfCard.Num:
            case TypeOfCard.Spell:
                return true;
            default:
                return false;
        }
    }
}

/// <summary>
/// Serializable turn hand-off payload sent through the server.
/// </summary>
[System.Serializable]
public class TurnData
{
    public bool isMyTurn;
    public CardData opponentSelectedHeroData;
}
