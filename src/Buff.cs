/*
 * Tracks a timed buff on a Card. Each decrement lowers the round count, and once the count reaches
 * zero or below, the buff removes itself from its card's buffs list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Buff
{
    public BuffType buffType;
    public int roundsRemaining;
    
    private Card card;
    
    public enum BuffType { SpellShield }
    

    public Buff(BuffType buffType, int rounds, Card card)
    {
        this.buffType = buffType;
        this.roundsRemaining = rounds;
        this.card = card;
    }

    public void RemoveBuff()
    {
        
    }

    public bool Usable()
    {
        return true;
    }

    public void DecrementRoundsRemaining()
    {
        roundsRemaining--;
        if(roundsRemaining <= 0)
            card.buffs.Remove(this);
    }
}
