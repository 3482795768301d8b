/// <summary>
/// Serializable pair of changed power values, one for the player and one for the opponent.
/// </summary>
[System.Serializable]
public class ChangedPowerValue
{
    public int changedPlayerPowerValue;
    public int changedOpponentPowerValue;
}
