/*
 * Debug readout rebuilt every frame from TurnManager, showing the phase, whose turn it is, and
 * whether each side has completed the phase. TurnManager.Instance must exist from the first
 * Update.
 */
using TMPro;
using UnityEngine;

public class UIManager : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI textMeshProUGUI;

    private void Update()
    {
        var turn = TurnManager.Instance.turnData.isMyTurn ? "My turn" : "Opponent turn";
        var phase = TurnManager.Instance.currentPhase.ToString();
        var player = TurnManager.Instance.phaseTransitionController.playerCompletePhase ? "Passed" : "Not passed";
        var opponent = TurnManager.Instance.phaseTransitionController.opponentCompletePhase ? "Passed" : "Not passed";

        textMeshProUGUI.text =
            "Phase: " + phase + " " +
            "\nTurn: " + turn + " " +
            "\nPlayer's turn: " + player + " " +
            "\nOpponent's turn: " + opponent;
    }
}
