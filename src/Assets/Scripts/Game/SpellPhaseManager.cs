/*
 * Listens for TurnManager phase changes from Start and returns early for any phase other than
 * SpellCard.
 */
using UnityEngine;

public class SpellPhaseManager : MonoBehaviour
{
    #region GET TURN DATA

    private void Start()
    {
        TurnManager.Instance.OnPhaseChanged += BeginSpellPhase;
    }

    private void BeginSpellPhase(Phase phase)
    {
        if (phase != Phase.SpellCard)
            return;
    }

    #endregion
}
