/*
 * Keeps a per-round power total for one side and mirrors it in the attached TextMeshPro label. The
 * total is reset to 0 on every Draw phase and grows through additive changes.
 */
using TMPro;
using UnityEngine;

public class PowerNumber : MonoBehaviour
{
    public int power;
    
    private TextMeshProUGUI powerText;

    private void Awake()
    {
        // Awake caches the label so the Start subscription and any early ChangePower call can use
        // it.
        powerText = GetComponent<TextMeshProUGUI>();
        powerText.text = "0";
    }

    private void Start()
    {
        TurnManager.Instance.OnPhaseChanged += ResetAttackPower;
    }

    private void ResetAttackPower(Phase phase)
    {
        if (phase != Phase.Draw) return;
        power = 0;
        powerText.text = "0";
    }

    public void ChangePower(int value)
    {
        // Changes are additive, and negative values lower the total.
        power += value;
        powerText.text = $"{power}";
    }

    public int Power()
    {
        return power;
    }
}
