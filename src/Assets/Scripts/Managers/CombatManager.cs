/*
 * Runs one combat round between the two selected hero cards and keeps each side's attack or
 * defense state. It listens to TurnManager's phase event. On the Draw phase both states go back to
 * defense. On the combat calculation phase a timed coroutine plays the attacks, compares the two
 * PowerNumber values, applies the result through HealthManager, resets the cards and asks the
 * server to advance. The selected hero cards are set from outside through toggle-style setters;
 * TurnManager sets the opponent's one when a turn arrives in pre-combat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cards;
using UnityEngine;

public class CombatManager : MonoBehaviour
{
    public enum State
    {
        Attack,
        Defense
    }
    
    /// <summary>
    /// Singleton reference set in Awake; a later instance that wakes overwrites it.
    /// </summary>
    public static CombatManager Instance { get; private set; }

    /// <summary>
    /// The hero cards chosen for combat, one per side; a field becomes null when the same card is
    /// selected a second time.
    /// </summary>
    [SerializeField] private HeroCard opponentSelectedHeroCard;
    [SerializeField] private HeroCard playerSelectedHeroCard;

    [Space]
    
    public HeroCard additionalOpponentSelectedHeroCard;
    /// <summary>
    /// Optional extra hero cards; combat only resets them, and only when they are set.
    /// </summary>
    public HeroCard additionalPlayerSelectedHeroCard;

    [Space]

    public PowerNumber opponentPower;
    /// <summary>
    /// Each side's power; CalculateCombat subtracts the opponent's value from the player's to get
    /// the signed damage.
    /// </summary>
    public PowerNumber playerPower;

    public State playerState;
    public State opponentState;

    public bool isProtected = false;

    private void Awake()
    {
        Instance = this;
        // Detached to the scene root so DontDestroyOnLoad in Start takes effect, since Unity only
        // keeps root objects across scene loads.
        transform.SetParent(null);
    }

    private void Start()
    {
        DontDestroyOnLoad(gameObject);

        // Subscribed in Start rather than Awake so TurnManager.Instance, assigned in its own
        // Awake, already exists.
        TurnManager.Instance.OnPhaseChanged += Combat;
        TurnManager.Instance.OnPhaseChanged += SetCombatState;
    }

    /// <summary>
    /// Ignores every phase except combat calculation.
    /// </summary>
    private async void Combat(Phase phase)
    {
        if (phase != Phase.CombatCalculation) return;
        await Combat_Task();
    }

    /// <summary>
    /// At the start of each round (Draw phase) the player's and the opponent's state both return to
    /// defense.
    /// </summary>
    private void SetCombatState(Phase phase)
    {
        if (phase != Phase.Draw) return;
        playerState = State.Defense;
        SetDefenseState();
    }

    #region SequenceOfCombat

    /// <summary>
    /// Returns as soon as the coroutine starts; the sequence itself spans about 4.75 seconds (1.5 +
    /// 1.35 + 0.9 + 1) before the server is asked to advance.
    /// </summary>
    private async Task Combat_Task()
    {
        Debug.Log("Begin of combat calculation phase");
        
        StartCoroutine(PrepareHeroCards());
        return;
        
        IEnumerator PrepareHeroCards()
        {
            yield return new WaitForSeconds(1.5f);
            HeroCardsAttackEachOther();
            yield return new WaitForSeconds(1.35f);
            // Damage is applied only after the attack animations have had 1.35 seconds to play.
            CalculateCombat();
            Camera.main.GetComponent<CameraMovement>().ShakeScreen(0.15f, 0.25f);
            yield return new WaitForSeconds(0.9f);
            ResetHeroCardsAfterAttacking();
            yield return new WaitForSeconds(1f);
            // Requirements are cleared before asking the server to advance, so the next phase
            // starts with neither side marked complete.
            TurnManager.Instance.phaseTransitionController.ResetRequirement();
            NakamaServer.Instance.ServerRPC_ProgressToNextPhase();
        }
    }
    
    private void HeroCardsAttackEachOther()
    {
        opponentSelectedHeroCard.Attack();
        playerSelectedHeroCard.Attack();
    }

    /// <summary>
    /// The two main cards are reset without a null check, so both must be selected whenever combat
    /// runs.
    /// </summary>
    private void ResetHeroCardsAfterAttacking()
    {
        opponentSelectedHeroCard.Reset();
        playerSelectedHeroCard.Reset();

        if (additionalPlayerSelectedHeroCard != null) additionalPlayerSelectedHeroCard.Reset();
        if (additionalOpponentSelectedHeroCard != null) additionalOpponentSelectedHeroCard.Reset();
    }
    #endregion
    
    #region CalculateCombat
    /// <summary>
    /// True when either side's PlayerHealth is protected; one protected side blocks all damage for
    /// the round, to both players and both hero cards.
    /// </summary>
    private bool IsProtected()
    {
        if (HealthManager.Instance.playerHealth.isProtected || HealthManager.Instance.opponentHealth.isProtected)
        {
            Debug.Log("is protected");
            return true;
        }
        Debug.Log("no one is protected");
        return false;
    }

    /// <summary>
    /// Besides checking, this settles the round when a hero is dead: if only one is dead, the other
    /// side's full power is dealt as damage. For example, player hero dead and opponent power 6
    /// takes 6 from the player. Both dead means no damage. Returns true only when neither is dead.
    /// </summary>
    private bool AllHeroCardsAreAlive()
    {
        if (playerSelectedHeroCard.isDead && opponentSelectedHeroCard.isDead)
        {
            return false;
        }

        if (playerSelectedHeroCard.isDead)
        {
            Debug.Log("Opponent win this round");
            HealthManager.Instance.SetPlayersHealth(-opponentPower.Power());
            return false;
        }
        if (opponentSelectedHeroCard.isDead)
        {
            Debug.Log("Player win this round");
            HealthManager.Instance.SetOpponentHealth(-playerPower.Power());
            return false;
        }

        return true;
    }

    /// <summary>
    /// Worked case: player power 7 and opponent power 4 give damage 3, so the opponent loses 3
    /// health and its hero card gets TakeDamage(-1). Powers 4 and 9 give -5, which is passed
    /// unchanged to SetPlayersHealth because it is already negative.
    /// </summary>
    private async void CalculateCombat()
    {
        if (IsProtected()) return;
        
        int damage = playerPower.Power() - opponentPower.Power();

        // Runs after the difference is computed, but a dead hero ends the round here under its own
        // damage rule, so the difference goes unused.
        if (!AllHeroCardsAreAlive()) return;

        if (damage == 0)
        {
            Debug.Log("Draw");
            return;
        }

        if (damage > 0)
        {
            Debug.Log("Player win this round");
            HealthManager.Instance.SetOpponentHealth(-damage);
            await opponentSelectedHeroCard.TakeDamage(-1);
        }
        else
        {
            Debug.Log("Opponent win this round");
            HealthManager.Instance.SetPlayersHealth(damage);
            await playerSelectedHeroCard.TakeDamage(-1);
        }
    }
    #endregion

    #region HeroCardSelect
    /// <summary>
    /// Toggle selection: picking the already selected card clears the field without touching its
    /// slot, while picking another card deselects the old slot first and then replaces it.
    /// </summary>
    public void SetOpponentHeroCard(HeroCard heroCard)
    {
        if (opponentSelectedHeroCard != null)
        {
            if (heroCard == opponentSelectedHeroCard)
            {
                opponentSelectedHeroCard = null;
            }
            else
            {
                opponentSelectedHeroCard.slot.GetDeselected();
                opponentSelectedHeroCard = heroCard;                
            }
        }
        else // first heroCard selected
        {
            opponentSelectedHeroCard = heroCard;
        }
    }

    /// <summary>
    /// Same toggle as for the opponent, but the argument is cast to HeroCard, so any other Card
    /// subtype throws InvalidCastException.
    /// </summary>
    public void SetPlayerHeroCard(Card heroCard)
    {
        if (playerSelectedHeroCard != null)
        {
            if (heroCard == playerSelectedHeroCard)
            {
                playerSelectedHeroCard = null;
            }
            else
            {
                playerSelectedHeroCard.slot.GetDeselected();
                playerSelectedHeroCard = (HeroCard)heroCard;                
            }
        }
        else // first heroCard selected
        {
            playerSelectedHeroCard = (HeroCard) heroCard;
        }
    }
    #endregion

    /// <summary>
    /// Only the opponent's state changes here; within this class playerState is set only in
    /// SetCombatState.
    /// </summary>
    public void SetAttackState()
    {
        opponentState = State.Attack;
    }

    public void SetDefenseState()
    {
        opponentState = State.Defense;
    }

    /// <summary>
    /// Returns the local player's state, not the opponent's.
    /// </summary>
    public State GetState()
    {
        return playerState;
    }
    
    public State GetOpponentState()
    {
        return opponentState;
    }

    #region Getter
    public HeroCard GetPlayerHeroCard()
    {
        return playerSelectedHeroCard;
    }

    public HeroCard GetOpponentHeroCard()
    {
        return opponentSelectedHeroCard;
    }
    #endregion
}
