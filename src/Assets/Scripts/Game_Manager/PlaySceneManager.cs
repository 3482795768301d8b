/*
 * Scene-wide singleton that holds references to the graveyards, canvases and chain manager. It
 * relays three scene events to subscribers. Awake sets Instance, so any other script that reads it
 * before that runs gets null.
 */
using System;
using EditorAttributes;
using UnityEngine;


public class PlaySceneManager : MonoBehaviour
{
    public static PlaySceneManager Instance { get; private set; }
    [Header("Graveyards")] public RectTransform playerGraveyard;
    public RectTransform opponentGraveyard;
    [Header("Canvases & Managers")] public DiceRollingCanvas diceRollingCanvas;
    public SkillPopupCanvas skillPopupCanvas;
    public ChainManager chainManager;
    public event EventHandler OnShake;
    public event EventHandler OnAskPlayerUsingSkill;
    public event EventHandler OnDoneAskingPlayer;
    [SerializeField, ButtonField(nameof(ShakeScreen), "", 18f)]
    private EditorAttributes.Void shake;

    void Awake()
    {
        // If more than one instance wakes, the one that wakes last is stored.
        Instance = this;
    }

    public void ChangeHealth()
    {
    }

    /// <summary>
    /// Subscribers are notified first, then the main camera shakes. This needs a CameraMovement
    /// component on Camera.main.
    /// </summary>
    public void ShakeScreen()
    {
        OnShake?.Invoke(this, EventArgs.Empty);
        Camera.main.GetComponent<CameraMovement>().ShakeScreen(.15f, .25f);
    }

    /// <summary>
    /// Meant to be paired with DoneAskingPlayerUsingSkill, which raises the matching closing event.
    /// </summary>
    public void AskPlayerUsingSkill()
    {
        OnAskPlayerUsingSkill?.Invoke(this, EventArgs.Empty);
    }

    public void DoneAskingPlayerUsingSkill()
    {
        OnDoneAskingPlayer?.Invoke(this, EventArgs.Empty);
    }
}
