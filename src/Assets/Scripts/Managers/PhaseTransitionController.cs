/*
 * Tracks whether the local player and the opponent have each finished the current phase. Local
 * completion is reported to the server through NakamaServer, while the opponent's flags are set by
 * direct calls. ArePhaseRequirementsCompleted is true only when both flags are set, and
 * ResetRequirement clears both.
 */
using UnityEngine;

public class PhaseTransitionController : MonoBehaviour
{
    public bool playerCompletePhase = false;
    public bool opponentCompletePhase = false;

    public async void CompletePhaseRequirements(Phase phase, string requirements)
    {
        // Calls made for a phase other than the current one are dropped.
        if (phase != TurnManager.Instance.currentPhase) return;

        if (playerCompletePhase && opponentCompletePhase)
        {
            Debug.Log("Ready to move to next phase");
            return;
        }

        await NakamaServer.Instance.ServerRPC_CompletePhaseRequirements(true);
        // The local flag is set only after the server call returns.
        playerCompletePhase = true;
    }

    public async void UndoCompletePhaseRequirements()
    {
        playerCompletePhase = false;
        await NakamaServer.Instance.ServerRPC_CompletePhaseRequirements(false);
    }
    
    public void OpponentCompletePhaseRequirements()
    {
        opponentCompletePhase = true;
    }

    public void OpponentUndoCompletePhaseRequirements()
    {
        opponentCompletePhase = false;
    }

    public void ResetRequirement()
    {
        opponentCompletePhase = false;
        playerCompletePhase = false;
    }

    public bool ArePhaseRequirementsCompleted()
    {
        if (playerCompletePhase && opponentCompletePhase)
        {
            Debug.Log("Phase requirements are completed");
            return true;
        }
        else
        {
            return false;
        }
    }
    
}
