/*
 * Checks the small helpers the game leans on: the list Shuffle extension, vector text conversion,
 * spacing of PascalCase names, and card object names built from card data.
 */
using System.Collections.Generic;
using System.Linq;
using Cards;
using UnityEngine;
using Xunit;

public class LibraryTests
{
    [Fact]
    public void ShuffleKeepsTheItemsAndChangesTheirOrder()
    {
        var items = Enumerable.Range(0, 20).ToList();
        var orders = new HashSet<string>();
        for (var i = 0; i < 5; i++)
        {
            var list = new List<int>(items);
            list.Shuffle();
            // Sorting the shuffled copy must give back the same 20 items.
            Assert.Equal(items, list.OrderBy(x => x));
            orders.Add(string.Join(",", list));
        }
        // Five shuffles of 20 items must give at least two different orders, and a one-item list
        // stays as it is.
        Assert.True(orders.Count > 1);
        var one = new List<int> { 7 };
        one.Shuffle();
        Assert.Equal(new[] { 7 }, one);
    }

    [Fact]
    public void VectorsTravelAsInvariantText()
    {
        // Written with a point for decimals and commas between components.
        Assert.Equal("1.5,-2,0", VectorStringSerializer.SerializeVector3(new Vector3(1.5f, -2, 0)));
        var back = VectorStringSerializer.DeserializeVector3("230,209.25,0");
        Assert.Equal((230f, 209.25f, 0f), (back.x, back.y, back.z));
        // A string with only two components yields the zero vector.
        Assert.Equal(Vector3.zero, VectorStringSerializer.DeserializeVector3("1,2"));
    }

    [Fact]
    public void NamesGetSpacesBeforeCapitals()
    {
        Assert.Equal("Son Da Nhan", HeroNameStringFormatter.FormatCapitalizedString("SonDaNhan"));
        Assert.Equal("", HeroNameStringFormatter.FormatCapitalizedString(""));
        Assert.Equal("Fire Dragon", CardDetail.AddSpacesToPascalCase("FireDragon"));
        // Empty input stays empty, and null stays null.
        Assert.Null(CardDetail.AddSpacesToPascalCase(null));
    }

    [Fact]
    public void CardNamesFollowTypeSideAndData()
    {
        Assert.Equal("HeroCard_Player_AuCo", CardDataConverter.CardName(new CardData { cardType = TypeOfCard.Hero, isPlayer = true, name = "AuCo" }));
        // isPlayer left false gives the Enemy side.
        Assert.Equal("SpellCard_Enemy_QuangTinh", CardDataConverter.CardName(new CardData { cardType = TypeOfCard.Spell, name = "QuangTinh" }));
        // Number cards are named by trait and power, not by their name field.
        Assert.Equal("NumberCard_Player_Demon_3", CardDataConverter.CardName(new CardData { cardType = TypeOfCard.Num, isPlayer = true, trait = new List<Trait> { Trait.Demon }, power = 3 }));
    }
}
