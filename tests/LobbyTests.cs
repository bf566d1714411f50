/*
 * Drives the lobby through Game's commands: sign-in, hero picking with its five-hero rule, and
 * each way of joining a room, with the test's opponent receiving the hero list.
 */
using System.Linq;
using NakamaRuntime;
using Nakama.TinyJson;
using UnityEngine;
using Xunit;
using static Game;

public class LobbyTests
{
    [Fact]
    public void SignInShowsThePlayerAndTheLobbySetsFullHd()
    {
        new Game();
        Assert.StartsWith("Tester", Text("PlayerInfo_Name"));
        Assert.NotEmpty(Text("PlayerInfo_Id"));
        Assert.Equal((1920, 1080), (Screen.width, Screen.height));
    }

    [Fact]
    public void PickingHeroesTakesFiveAndConfirmNeedsFive()
    {
        new Game();
        var selection = HeroSelectionManager.Instance;
        var canvas = selection.GetComponent<CanvasGroup>();
        Pick(Heroes[..4]);
        Pick(Heroes[0]);
        // Picking an already chosen hero again adds nothing, so four stay selected.
        Assert.Equal(4, selection.cardScriptableObjectsList.Count);
        Cmd("click Confirm");
        // Confirming with four leaves the selection canvas fully shown.
        Assert.Equal(1, canvas.alpha);

        // Releasing a picked slot frees its hero for another pick.
        Cmd("click SelectedHero_1");
        // Releasing the first slot drops Heroes[0], leaving Heroes[1..4].
        Assert.Equal(Heroes[1..4], PlayerDeckManager.Instance.cardScriptableObjectsList.Select(c => c.name));
        Assert.Equal("", Text("SelectedHero_1_Name"));
        Pick(Heroes[4], Heroes[0]);
        Assert.Equal("Son Da Nhan", Text("SelectedHero_5_Name"));
        Assert.False(selection.ThereAreAvailableSelectedHero());
        Cmd("click Confirm");
        // With five picked, Confirm hides the canvas.
        Assert.Equal(0, canvas.alpha);
        Assert.True(PlayerDeckManager.Instance.DoneSelectingFull());
    }

    [Fact]
    public void JoiningARoomExchangesHeroesAndLoadsPlay()
    {
        var game = new Game();
        game.ToPlay();
        Assert.Equal(Heroes, game.Opp.Next(OpCodes.SendHeroData).FromJson<PlayerHeroCardData>().heroCardDataList);
        Until(() => GameManager.Instance.heroCardDataSecond.Count == 5);
        // The opponent sent its heroes in reverse order, and this client keeps that order.
        Assert.Equal(Heroes.Reverse(), GameManager.Instance.heroCardDataSecond.Select(c => c.cardData.name));
        Assert.Equal(game.Opp.Name, NakamaServer.Instance.playerList.players[1].playerName);
    }

    [Theory]
    [InlineData("JoinRoomButton_RoomId", "JoinRoomButton")]
    [InlineData("JoinMatchSection_Id", "JoinMatchSection_Button")]
    public void TheOtherJoinControlsEnterTheRoomToo(string field, string button)
    {
        var game = new Game();
        // Here the opponent creates the match before this client types the room id.
        game.Opp.Join(game.Room);
        Pick(Heroes);
        Cmd("type " + field + " " + game.Room);
        Cmd("click " + button);
        Assert.Equal(Heroes, game.Opp.Next(NakamaRuntime.OpCodes.SendHeroData).FromJson<PlayerHeroCardData>().heroCardDataList);
    }
}
