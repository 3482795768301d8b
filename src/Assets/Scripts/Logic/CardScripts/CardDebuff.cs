/*
 * Counts down turns for a named condition; HasCompleted simply reports free.
 */
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class CardDebuff
{
    [FormerlySerializedAs("te")] public bool free;
    public int turnRemaining;
    public string conditionName;

    public bool HasCompleted()
    {
        if (!free)
        {
            return false;
        }

        return true;
    }

    public void DecrementTurn()
    {
        Debug.Log("decrement turn");
        Debug.Log(turnRemaining);
        turnRemaining -= 1;
        // Example: turnRemaining 1 drops to 0, which is not above 0, so free is set.
        if (turnRemaining > 0) return;
        free = true;
    }
}
