/*
 * A countdown condition on a card. When canDecrement is set, each decrement lowers the rounds and,
 * at zero or below, marks the debuff free, which HasCompleted reports.
 */
using UnityEngine;

[System.Serializable]
public class Debuff
{
    public bool free;
    public int roundsRemaining;
    public string conditionName;
    public bool canDecrement;
    public int stacks;

    public bool HasCompleted()
    {
        if (!free)
            return false;
        return true;
    }

    public void DecrementRoundsRemaining()
    {
        if (!canDecrement)
            return;
        
        roundsRemaining--;
        
        if(roundsRemaining <= 0)
            free = true;
    }

}
