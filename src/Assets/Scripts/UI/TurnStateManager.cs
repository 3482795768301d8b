/*
 * Animates a turn indicator that sits under either a player holder or an opponent holder. Awake
 * parks the slot under the player holder, hidden and at double scale, and InitTurnState fades it
 * in and eases it to the side whose turn begins. SwitchTurn runs a coroutine that nudges the slot,
 * enlarges and flips the icon, then moves it to the other holder. The current side is read from
 * the parent's name rather than kept in a field.
 */
using System.Collections;
using DG.Tweening;
using EditorAttributes;
using UnityEngine;

public class TurnStateManager : MonoBehaviour
{
    [SerializeField] private Transform opponentTurnStateHolderTransform;
    [SerializeField] private Transform playerTurnStateHolderTransform;
    [SerializeField] private RectTransform turnStateSlot;
    [SerializeField] private CardVisual turnStateIcon;

    [ButtonField("SwitchTurn")]
    [SerializeField] private Void switchTurnButton;

    [ButtonField("Reset")]
    [SerializeField] private Void resetButton;

    private void Awake()
    {
        turnStateSlot.SetParent(playerTurnStateHolderTransform);
        turnStateSlot.anchoredPosition = Vector2.zero;
        // The icon stays invisible until InitTurnState fades this CanvasGroup to 1 over 0.15s.
        turnStateIcon.GetComponent<CanvasGroup>().alpha = 0;

        turnStateSlot.transform.localScale = Vector3.one * 2;
    }

    public void InitTurnState(bool isPlayerTurn)
    {
        turnStateIcon.GetComponent<CanvasGroup>().DOFade(1, .15f).SetEase(Ease.OutExpo);

        if (isPlayerTurn)
        {
            // SetParent keeps the world position, so the DOAnchorPos to zero below animates a
            // slide from the old spot into the new holder.
            turnStateSlot.transform.SetParent(playerTurnStateHolderTransform);
            turnStateSlot.DOAnchorPos(Vector2.zero, .5f).SetEase(Ease.InExpo);
            turnStateIcon.transform.DOScale(1, .5f).SetEase(Ease.InExpo);
            turnStateIcon.CardSprite().Flip();
        }
        else
        {
            turnStateSlot.transform.SetParent(opponentTurnStateHolderTransform);
            turnStateSlot.DOAnchorPos(Vector2.zero, .5f).SetEase(Ease.InExpo);
            turnStateIcon.transform.DOScale(1, .5f).SetEase(Ease.InExpo);
        }
    }

    public void SwitchTurn()
    {
        StartCoroutine(TurnStateRoutine());
    }
    /// <summary>
    /// Unity also calls a method named Reset in the editor when the component is added or reset.
    /// </summary>
    private void Reset()
    {
        turnStateIcon.CardSprite().Flip();
        turnStateSlot.SetParent(playerTurnStateHolderTransform);
        turnStateSlot.anchoredPosition = Vector2.zero;
        turnStateIcon.transform.DOScale(1, .15f).SetEase(Ease.OutExpo);
    }

    IEnumerator TurnStateRoutine()
    {
        // Only a parent named exactly "Opponent_Turn_State" counts as the opponent side; any other
        // parent slides up 135 instead of down.
        if (turnStateSlot.transform.parent.name == "Opponent_Turn_State") turnStateSlot.DOAnchorPosY(-135f, .5f).SetEase(Ease.OutExpo);
        else turnStateSlot.DOAnchorPosY(135f, .5f).SetEase(Ease.OutExpo);

        yield return new WaitForSeconds(.5f);
        turnStateIcon.transform.DOScale(2, .15f).SetEase(Ease.OutExpo);

        turnStateIcon.CardSprite().Flip();
        yield return new WaitForSeconds(.25f);

        // Reparenting waits 0.75s in total, so the 0.5s nudge has finished and the flip has begun
        // first.
        if (turnStateSlot.transform.parent.name == "Opponent_Turn_State") turnStateSlot.transform.SetParent(playerTurnStateHolderTransform);
        else turnStateSlot.transform.SetParent(opponentTurnStateHolderTransform);

        turnStateSlot.DOAnchorPos(Vector2.zero, .5f).SetEase(Ease.InExpo);
        turnStateIcon.transform.DOScale(1, .5f).SetEase(Ease.InExpo);
    }
}
