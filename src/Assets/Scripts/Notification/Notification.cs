/// <summary>
/// Serializable record of a sender, its description text, and an isPlayer flag.
/// </summary>
[System.Serializable]
public struct Notification
{
    public string from;
    public string description;
    public bool isPlayer;
}
