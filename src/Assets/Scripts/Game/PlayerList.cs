/*
 * Serializable containers for a list of players, each holding a name and an id.
 */
using System.Collections.Generic;

[System.Serializable]
public class PlayerData
{
    public string playerName;
    public string playerId;
}

[System.Serializable]
public class PlayerList
{
    public List<PlayerData> players;
}
