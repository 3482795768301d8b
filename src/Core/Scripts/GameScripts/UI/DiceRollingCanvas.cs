/*
 * Runs the opening dice roll that decides who takes the first turn. RollDice shows the hidden
 * canvas and puts the opponent's and the local player's numbers onto the card sprites in the two
 * slots. It then plays a timed coroutine that jumps, flips, holds and slides the cards away. When
 * the animation ends, SendNotification compares the two numbers and sets the turn and camera; on a
 * tie it requests ServerRPC_FlipCoin and leaves the canvas visible. test plays the same animation
 * with whatever sprites are already on the cards.
 */
using System.Collections;
using DG.Tweening;
using EditorAttributes;
using UnityEngine;
using UnityEngine.UI;

public class DiceRollingCanvas : MonoBehaviour
{
    [SerializeField] private Image background;
    /// <summary>
    /// Taken from this object in Awake, so a CanvasGroup must sit on the same GameObject.
    /// </summary>
    private CanvasGroup _canvasGroup;

    [Header("Slot")]
    [SerializeField] private RectTransform playerDiceSlot;
    [SerializeField] private RectTransform opponentDiceSlot;

    [Header("Dice Sprites")]
    [SerializeField] private Sprite[] numberCardSprites;

    [ButtonField("test", "", 18f)]
    [SerializeField] private Void testButton;

    private void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        // Starts fully transparent and ignoring clicks and raycasts; Show later fades only alpha,
        // so the canvas stays non-interactive while it is displayed.
        _canvasGroup.alpha = 0;
        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;
    }

    private void Show()
    {
        _canvasGroup.DOFade(1,0.25f);
    }

    public void RollDice(int opponentNumber)
    {
        Show();
        // Die values map to the sprite one index below them, so a 1 uses index 0, and a value
        // outside 1 to numberCardSprites.Length throws. The first child of each slot must carry a
        // Slot.
        opponentDiceSlot.transform.GetChild(0).GetComponent<Slot>().cardVisual.CardSprite().GetComponent<Image>().sprite = numberCardSprites[opponentNumber - 1];
        // The player's number is read from CardHolderManager.Instance.random here and again in
        // SendNotification, so the sprite and the result only agree if it does not change during
        // the animation.
        playerDiceSlot.transform.GetChild(0).GetComponent<Slot>().cardVisual.CardSprite().GetComponent<Image>().sprite = numberCardSprites[CardHolderManager.Instance.random - 1];
        StartCoroutine(RollDiceCoroutine(opponentNumber));
    }

    /// <summary>
    /// Plays the roll animation without changing the sprites or settling the turn.
    /// </summary>
    private void test()
    {
        Show();
        StartCoroutine(RollFakeDiceCoroutine());
    }

    private IEnumerator RollFakeDiceCoroutine()
    {
        background.DOFade(0.49019608f,0.5f).SetEase(Ease.InOutSine);
        opponentDiceSlot.DOJumpAnchorPos(new Vector2(165f, 150f), 20f, 1, 0.5f);
        playerDiceSlot.DOJumpAnchorPos(new Vector2(165f, -150), -20f, 1, 0.5f);
        yield return new WaitForSeconds(0.25f);
        opponentDiceSlot.transform.GetChild(0).GetComponent<Slot>().cardVisual.CardSprite().Flip();
        playerDiceSlot.transform.GetChild(0).GetComponent<Slot>().cardVisual.CardSprite().Flip();
        yield return new WaitForSeconds(0.25f);
        opponentDiceSlot.DOAnchorPosY(200, 0.1f).SetEase(Ease.OutExpo);
        playerDiceSlot.DOAnchorPosY(-200, 0.1f).SetEase(Ease.OutExpo);
        yield return new WaitForSeconds(2f);
        opponentDiceSlot.transform.GetChild(0).GetComponent<Slot>().cardVisual.CardSprite().Flip();
        playerDiceSlot.transform.GetChild(0).GetComponent<Slot>().cardVisual.CardSprite().Flip();
        yield return new WaitForSeconds(0f);
        opponentDiceSlot.DOAnchorPos(new Vector2(-425f, 780f), 0.25f).SetEase(Ease.InOutSine);
        playerDiceSlot.DOAnchorPos(new Vector2(715f, -780f), 0.25f).SetEase(Ease.InOutSine);
    }

    private IEnumerator RollDiceCoroutine(int opponentNumber)
    {
        background.DOFade(0.49019608f, 0.5f).SetEase(Ease.InOutSine);
        opponentDiceSlot.DOJumpAnchorPos(new Vector2(165f, 150f), 20f, 1, 0.5f);
        playerDiceSlot.DOJumpAnchorPos(new Vector2(165f, -150), -20f, 1, 0.5f);
        // The flip happens halfway through the 0.5 second jump, so the face changes while the
        // cards are in the air.
        yield return new WaitForSeconds(0.25f);
        opponentDiceSlot.transform.GetChild(0).GetComponent<Slot>().cardVisual.CardSprite().Flip();
        playerDiceSlot.transform.GetChild(0).GetComponent<Slot>().cardVisual.CardSprite().Flip();
        yield return new WaitForSeconds(0.25f);
        opponentDiceSlot.DOAnchorPosY(200, 0.1f).SetEase(Ease.OutExpo);
        playerDiceSlot.DOAnchorPosY(-200, 0.1f).SetEase(Ease.OutExpo);
        // The cards rest at y 200 and -200 for two seconds so both numbers can be read, then flip
        // back before sliding off.
        yield return new WaitForSeconds(2f);
        opponentDiceSlot.transform.GetChild(0).GetComponent<Slot>().cardVisual.CardSprite().Flip();
        playerDiceSlot.transform.GetChild(0).GetComponent<Slot>().cardVisual.CardSprite().Flip();
        yield return new WaitForSeconds(0f);
        opponentDiceSlot.DOAnchorPos(new Vector2(-425f, 780f), 0.25f).SetEase(Ease.InOutSine);
        playerDiceSlot.DOAnchorPos(new Vector2(715f, -780f), 0.25f).SetEase(Ease.InOutSine);
        // Waits just past the 0.25 second slide, so the result appears after the cards have left
        // the screen.
        yield return new WaitForSeconds(0.35f);
        SendNotification(CardHolderManager.Instance.random, opponentNumber);
    }

    private void SendNotification(int playerDice, int opponentDice)
    {
        Notification notification = new Notification();
        // For example, player 5 against opponent 3 gives the player the first turn and the
        // player-side camera; 2 against 6 gives it to the opponent.
        if(playerDice > opponentDice)
        {
            notification.description = "You act first";
            SwitchTurnButton.Instance.InitTurnIcon(true);
            TurnManager.Instance.SetTurn(true);
            Camera.main.GetComponent<CameraMovement>().MoveToPlayerPerspective();
        }
        else if (playerDice < opponentDice)
        {
            notification.description = "Opponent act first";
            SwitchTurnButton.Instance.InitTurnIcon(false);
            TurnManager.Instance.SetTurn(false);
            Camera.main.GetComponent<CameraMovement>().MoveToOpponentPerspective();
        }
        else
        {
            // On a tie no turn is set and the canvas is not faded out, so it remains visible while
            // the server call is made.
            notification.description = "Draw, must reroll";
            NakamaServer.Instance.ServerRPC_FlipCoin();
            NotificationText.Instance.ShowNormal(notification);
            return;
        }
        NotificationText.Instance.ShowNormal(notification);
        _canvasGroup.DOFade(0, 0.5f).SetEase(Ease.InOutSine);
    }
}
