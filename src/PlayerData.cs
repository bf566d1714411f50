/*
 * Serializable player name and id records, wrapped in a list holder for serialization.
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
