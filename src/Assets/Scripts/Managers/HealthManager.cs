/*
 * Singleton that survives scene loads and forwards health changes to the player's and the
 * opponent's PlayerHealth. Callers pass signed deltas, negative for damage, as CombatManager does.
 */
using UnityEngine;

public class HealthManager : MonoBehaviour
{
    public static HealthManager Instance { get; private set; }

    public PlayerHealth playerHealth;
    public PlayerHealth opponentHealth;

    private void Awake()
    {
        // Detached to the root first so that DontDestroyOnLoad keeps it.
        transform.SetParent(null);
        DontDestroyOnLoad(this);
        Instance = this;
    }

    private void Start()
    {
        TurnManager.Instance.OnPhaseChanged += HandleNewRound;
    }

    private void HandleNewRound(Phase phase)
    {
        if (phase != Phase.Draw) return;
        
    }

    public void SetPlayersHealth(int value)
    {
        playerHealth.ChangeHealth(value);
    }
    
    public void SetOpponentHealth(int value)
    {
        opponentHealth.ChangeHealth(value);
    }

    public int GetPlayersHealth()
    {
        return playerHealth.health;
    }

    public int GetOpponentsHealth()
    {
        return opponentHealth.health;
    }
    private void Bleed()
    {
    }
}
