using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the record of each finished round; TurnManager reads the last one's winner at Draw.
/// </summary>
public class RoundManager : MonoBehaviour
{
    public static RoundManager Instance { get; private set; }

    public int currentRound;
    public List<RoundData> roundData = new List<RoundData>();

    private void Awake()
    {
        Instance = this;
    }

    public void AddRoundData(RoundData data)
    {
        roundData.Add(data);
    }
}

[Serializable]
public class RoundData
{
    public int round;
    public PlayerRound playerRound;
    public OpponentRound opponentRound;
}

[Serializable]
public class PlayerRound
{
    public bool win;
    public bool isAttack;
    public int power;

    public PlayerRound(bool win, bool isAttack, int power)
    {
        this.win = win;
        this.isAttack = isAttack;
        this.power = power;
    }
}

[Serializable]
public class OpponentRound
{
    public bool win;
    public bool isAttack;
    public int power;

    /// <summary>
    /// Takes the combat result as the player sees it, so the opponent won when the player did not.
    /// </summary>
    public OpponentRound(bool playerWin, bool isAttack, int power)
    {
        win = !playerWin;
        this.isAttack = isAttack;
        this.power = power;
    }
}
