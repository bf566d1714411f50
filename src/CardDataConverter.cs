/*
 * Builds an object name for a card from its type, its side ("Player" or "Enemy") and either its
 * name or, for number cards, its first trait and power.
 */
using UnityEngine;

public class CardDataConverter
{
    public static string CardName(Cards.CardData cardData)
    {
        var baseName = "";
        var type = cardData.isPlayer ? "Player" : "Enemy";
        var name = "";

        switch (cardData.cardType)
        {
            case Cards.TypeOfCard.Hero:
                baseName = "HeroCard";
                name = baseName + "_" + type + "_" + cardData.name;
                break;
            case Cards.TypeOfCard.Spell:
                baseName = "SpellCard";
                name = baseName + "_" + type + "_" + cardData.name;
                break;
            case Cards.TypeOfCard.Num:
                baseName = "NumberCard";
                // For example, trait[0] "A" and power 3 on the player's side give
                // "NumberCard_Player_A_3".
                name = $"{baseName}_{type}_{cardData.trait[0]}_{cardData.power}";
                break;
        }

        // Any other card type falls through the switch and returns an empty string.
        return name;
    }
}
