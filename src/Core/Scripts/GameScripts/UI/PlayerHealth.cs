/*
 * Holds a player's health and shows each change as a floating colored number while the displayed
 * total counts toward the new value. At every Draw phase from TurnManager it clears protection and
 * applies bleeding and regeneration through the same ChangeHealth path.
 */
using System;
using TMPro;
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class PlayerHealth : MonoBehaviour
{
    //Variables
    public int health;
    public bool isProtected = false;
    private Vector2 initChangedHealthPosition = new Vector2(45, -10);

    [Space]
    [SerializeField]
    private TextMeshProUGUI currentHealth;

    [SerializeField]
    private TextMeshProUGUI changedHealth;
    private RectTransform changedHealthTransform;

    public bool isBleeding = false;
    public int bleedAmount;
    public bool isRegenerating = false;
    public int roundsRemainingForRegen = 0;

    private void Awake()
    {
        changedHealth.text = "";
        changedHealthTransform = changedHealth.GetComponent<RectTransform>();
    }

    private void Start()
    {
        TurnManager.Instance.OnPhaseChanged += HandleNewRound;
        // Regeneration heals on every third Draw phase: the count goes 3, 2, 1, and reaching 0
        // heals 2 and resets it to 3.
        roundsRemainingForRegen = 3;
    }

    private void HandleNewRound(Phase phase)
    {
        if (phase != Phase.Draw) return;
        isProtected = false;
        if (isBleeding)
        {
            Bleed();
        }
        if (isRegenerating)
        {
            Regen();
        }
    }

    public void ChangeHealth(int value)
    {
        // Zero changes are ignored, so no empty popup appears.
        if (value == 0) return;
        InitChangedHealth(value);
        StartCoroutine(ChangeHealthRoutine(value));
        // The popup is cleared 1.25 seconds later, before the 2 second count in
        // ChangeHealthRoutine ends.
        Invoke(nameof(Reset), 1.25f);
    }

    private void InitChangedHealth(int value)
    {
        changedHealthTransform.anchoredPosition = initChangedHealthPosition;
        // Green for gains, red for losses; both start at zero alpha and are faded in next.
        changedHealth.color = value > 0 ? new Color32(182, 253, 63, 0) : new Color32(253, 74, 63, 0);
        changedHealth.DOFade(1, 0.15f).SetEase(Ease.InOutSine);
        changedHealth.text = $"{value}";
        changedHealthTransform.DOAnchorPosY(-1.9f, 0.5f).SetEase(Ease.InOutSine);
    }

    private void Reset()
    {
        changedHealth.text = "";
        changedHealth.DOFade(0, 0.25f).OnComplete(() =>
        {
            changedHealthTransform.anchoredPosition += Vector2.up * -1;
        });
    }

    private void Bleed()
    {
        ChangeHealth(-1);
    }

    private void Regen()
    {
        roundsRemainingForRegen--;
        if (roundsRemainingForRegen > 0)
        {
            return;
        }
        ChangeHealth(2);
        roundsRemainingForRegen = 3;
    }

    IEnumerator ChangeHealthRoutine(int value)
    {
        float lerpBackValue = health;

        // health is set before the first yield, so it already holds the new value when
        // StartCoroutine returns; only the text lags behind.
        var totalHealth = health + value;
        health = health + value;
        float t = 0;

        while (t < 2)
        {
            t += Time.deltaTime;
            // Lerping from the moving value with a growing fraction eases the number toward the
            // target, and it lands exactly on it once t reaches 2.
            lerpBackValue = Mathf.Lerp(lerpBackValue, totalHealth, t / 2);

            currentHealth.text = Convert.ToInt32(lerpBackValue).ToString();
            yield return null;
        }
    }
}
