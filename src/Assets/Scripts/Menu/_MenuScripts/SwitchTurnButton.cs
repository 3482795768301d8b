using System.Collections;
using System.Threading.Tasks;
using DG.Tweening;
using Nakama;
using UnityEngine;
using UnityEngine.UI;

public class SwitchTurnButton : MonoBehaviour
{
    // Static instance of the class for singleton pattern
    public static SwitchTurnButton Instance { get; private set; }
    
    // Static button component used by the static enable/disable methods
    private static Button button;
    private CameraMovement cameraMovement;

    // Icons that represent the current player's turn
    [SerializeField] private Transform turnIcon;

    // Images used for displaying turn state
    [Space(5)] [SerializeField] private Image playerTurnIcon;
    [SerializeField] private Image opponentTurnIcon;

    // Initialize singleton instance and set up the button's click event
    private void Awake()
    {
        Instance = this;
        // The button is static so that the static DisableClicking and EnableClicking can reach it.
        // Those calls therefore need an instance that has run Awake, and the last instance
        // awakened is the one they use.
        button = GetComponent<Button>();
        button.onClick.AddListener(Click);
    }

    // Set up camera and event subscriptions at the start
    private void Start()
    {
        cameraMovement = Camera.main.gameObject.GetComponent<CameraMovement>();
        // Handlers run in subscription order, so the icon turns and the camera moves before the
        // turn is passed.
        TurnManager.Instance.OnPassTurnAutomatically += ChangeTurnIcon;
        TurnManager.Instance.OnPassTurnAutomatically += MoveCamera;
        TurnManager.Instance.OnPassTurnAutomatically += PassTurn;
    }

    // Pass the turn
    private void PassTurn()
    {
        TurnManager.Instance.PassTurn();
    }

    // Main logic that runs when the turn-switching button is clicked
    private async void Click()
    {
        // Check if it is the player's turn
        if(!TurnManager.Instance.turnData.isMyTurn) return;

        // Disallow ending the turn if certain conditions are unmet
        if (!TurnManager.Instance.phaseTransitionController.playerCompletePhase &&
            TurnManager.Instance.currentPhase == Phase.PreCombat) return;
        // Update visual and other states
        ChangeTurnIcon();
        // Icon and camera change before the requirements are checked, so they also happen when the
        // turn ends through the early PassTurn below.
        MoveCamera();

        // Ensure the phase requirements are completed
        TurnManager.Instance.phaseTransitionController.CompletePhaseRequirements(TurnManager.Instance.currentPhase, "");
        
        // Wait a bit to ensure phase is updated fully
        await Task.Delay(100);

        // Check if the phase requirements are met
        if (!TurnManager.Instance.phaseTransitionController.ArePhaseRequirementsCompleted())
        {
            // Pass the turn if requirements are not met
            TurnManager.Instance.PassTurn();
            return;
        }

        // Special handling for pre-combat phase
        if (TurnManager.Instance.currentPhase == Phase.PreCombat)
        {
            // In PreCombat the turn is passed first and the phase advances one second later. In
            // other phases the phase advances and is sent to the server before the turn is passed.
            TurnManager.Instance.PassTurn();
            await Task.Delay(1000);
            TurnManager.Instance.ProgressToNextPhase();
            await NakamaServer.Instance.ServerRPC_ProgressToNextPhase();
        }
        else
        {
            // Progress to the next phase and call a server RPC
            TurnManager.Instance.ProgressToNextPhase();
            await NakamaServer.Instance.ServerRPC_ProgressToNextPhase();

            // Pass the turn
            TurnManager.Instance.PassTurn();
        }
    }

    // Initialize the play area turn icon based on whose turn it is
    public void InitTurnIcon(bool isMyTurn)
    {
        // Find the rotation, defined locally
        Vector3 rotation = isMyTurn ? new Vector3(0, 0, 0) : new Vector3(0, 180, 0);
        // Own turn faces 0 degrees and the opponent's turn 180 degrees about Y. Icons swap after
        // 0.115 s, the same delay as 0.125 * 0.92 in the other coroutines, a little before the
        // midpoint of the 0.25 s rotation.
        StartCoroutine(RotateTurnIcon());

        // Coroutine to rotate the turn icon
        IEnumerator RotateTurnIcon()
        {
            // Rotate the turnIcon element
            turnIcon.DOLocalRotate(rotation, 0.25f);

            // Wait a short duration and then set proper icon
            yield return new WaitForSeconds(0.115f);
            
            if(isMyTurn)
            {
                playerTurnIcon.enabled = true;
                opponentTurnIcon.enabled = false;
            }
            else
            {
                playerTurnIcon.enabled = false;
                opponentTurnIcon.enabled = true;
            }
        }
    }

    // Change the icon of the current player
    private void ChangeTurnIcon()
    {
        // Only the player whose turn it is flips the icon toward the opponent. The other side
        // flips back through ChangeTurnIcon_Server when the turn message arrives in
        // ClientRPC_GetTurn.
        if(!TurnManager.Instance.IsMyTurn()) return;
        
        Debug.Log("Change Turn Icon");
        StartCoroutine(ChangeTurnIconCoroutine());
    }

    // Change turn icon for server-side operations
    public void ChangeTurnIcon_Server()
    {
        Debug.Log("Change Turn Icon_Server");
        // Counterpart of ChangeTurnIcon and MoveCamera: the camera returns to the player's view
        // and the icon rotates back to 0.
        cameraMovement.MoveToPlayerPerspective();
        StartCoroutine(ChangeTurnIconCoroutine_Server());
    }

    // Coroutine to change the turn icons with animations
    private IEnumerator ChangeTurnIconCoroutine()
    {
        // Define the target rotation for the opponent's turn
        Vector3 rotation = Vector3.up * 180;

        // Execute a slight pop animation
        turnIcon.DOScale(1.1f, 0.125f);
        // Lets the 0.125 s scale-up finish before the rotation starts.
        yield return new WaitForSeconds(0.125f);

        // Rotate the turn icon towards the opponent
        turnIcon.DOLocalRotate(rotation, 0.25f);

        // Wait partway through the rotation
        yield return new WaitForSeconds(0.125f * 0.92f);

        // Execute a pop animation
        turnIcon.DOScale(1f, 0.125f).SetEase(Ease.OutBack);

        // Swap icons
        playerTurnIcon.enabled = false;
        opponentTurnIcon.enabled = true;
    }

    // Coroutine to reset turn icons after a server-side change
    private IEnumerator ChangeTurnIconCoroutine_Server()
    {
        // Define the reset rotation
        Vector3 rotation = Vector3.zero;

        // Rotate icon back to original position
        turnIcon.DOLocalRotate(rotation, 0.25f);

        // Wait partway through the rotation
        yield return new WaitForSeconds(0.125f * 0.92f);

        // Swap icons back
        playerTurnIcon.enabled = true;
        opponentTurnIcon.enabled = false;
    }

    // Disable the button's interactivity
    public static void DisableClicking()
    {
        // button is only set in Awake, so this throws a NullReferenceException if no
        // SwitchTurnButton has awakened yet.
        button.interactable = false;
        Debug.Log("Switch turn button disabled");
    }

    // Enable the button's interactivity
    public static void EnableClicking()
    {
        button.interactable = true;
        Debug.Log("Switch turn button enabled");
    }

    private void MoveCamera()
    {
        cameraMovement.MoveToOpponentPerspective();
    }
}
