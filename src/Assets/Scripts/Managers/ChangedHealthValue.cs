/// <summary>
/// Serializable pair of health values, one for the player and one for the opponent.
/// </summary>
[System.Serializable]
public class ChangedHealthValue
{
    public int playersHealth;
    public int opponentsHealth;
}
