using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Overlay faded in for each combat calculation. Only alpha is tweened, so it never becomes
/// interactable or blocks raycasts.
/// </summary>
public class CombatCanvas : MonoBehaviour
{
    // Singleton instance of CombatCanvas
    public static CombatCanvas Instance { get; private set; }

    // CanvasGroup component reference
    private CanvasGroup _canvasGroup;

    // Awake method for initialization before game starts
    private void Awake()
    {
        // Set static instance
        Instance = this;

        // Initialize and set default values for the CanvasGroup
        _canvasGroup = GetComponent<CanvasGroup>();
        _canvasGroup.alpha = 0; // Fully transparent
        _canvasGroup.interactable = false; // Not clickable
        _canvasGroup.blocksRaycasts = false; // Does not block input
    }

    // Start method for initial setup
    private void Start()
    {
        // Subscribe to phase change in TurnManager
        TurnManager.Instance.OnPhaseChanged += Combat;
    }

    // Method to start combat visually
    public void StartCombat()
    {
        // Fade in the canvas
        _canvasGroup.DOFade(1, 0.45f);
    }

    // Method to end combat visually
    public void EndCombat()
    {
        // Fade out the canvas
        _canvasGroup.DOFade(0, 0.45f);
    }

    // Internal method to handle phase change
    private void Combat(Phase phase)
    {
        // Every other phase is ignored.
        if (phase != Phase.CombatCalculation) return;
        // The overlay appears 1.5 s after the phase starts, and its fade-out begins 2.25 s later,
        // at 3.75 s.
        StartCoroutine(CombatCoroutine());
    }
    
    
    // Coroutine for combat animation and logic
    private IEnumerator CombatCoroutine()
    {
        // Wait before starting combat
        yield return new WaitForSeconds(1.5f);

        // Start combat visual
        StartCombat();

        // Wait while combat is ongoing
        yield return new WaitForSeconds(2.25f);

        // end combat visual
        EndCombat();
    }
}
