// One game for a test: this client in-process, built by the start's own scenes and driven by its
// commands, against the stand-in server, with the test playing the opponent over a plain socket.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using TcpClient = System.Net.Sockets.TcpClient;
using TcpListener = System.Net.Sockets.TcpListener;
using SocketException = System.Net.Sockets.SocketException;
using System.Text;
using System.Threading.Tasks;
using Nakama;
using Nakama.TinyJson;
using NakamaRuntime;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game
{
    static readonly string Url = StartServer();
    static int count;

    public readonly string Room = "room" + Guid.NewGuid().ToString("N")[..8];
    public readonly Opponent Opp;

    /// <summary>Starts the stand-in server in this process, on a free loopback port.</summary>
    static string StartServer()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Task.Run(() => NakamaStandIn.Program.Main(new[] { "--port", port.ToString() }));
        for (var i = 0; i < 200; i++)
        {
            try
            {
                new TcpClient("127.0.0.1", port).Dispose();
                break;
            }
            catch (SocketException)
            {
                System.Threading.Thread.Sleep(50);
            }
        }
        return "http://127.0.0.1:" + port;
    }

    /// <summary>Loads the Lobby and waits for the sign-in.</summary>
    public Game()
    {
        var name = "Tester" + ++count + Room[4..];
        Engine.Init();
        Scenes.Register(name, Url);
        Engine.LoadScene("Lobby");
        Until(() => Text("PlayerInfo_Name") == name);
        Opp = new Opponent(Url, "Rival" + count + Room[4..]);
    }

    public static void Cmd(string line) => Commands.Run(line);

    public static void Until(Func<bool> done, float seconds = 15) => Assert.True(Engine.RunUntil(done, seconds), "timed out");

    public static GameObject Find(string name) => Engine.Find(name);

    public static T Get<T>(string name) => Find(name).GetComponent<T>();

    public static string Text(string name) => Find(name)?.GetComponent<TMPro.TMP_Text>()?.text;

    public static void Pick(params string[] heroes)
    {
        foreach (var hero in heroes)
        {
            Cmd("click Hero_" + hero);
        }
    }

    public static readonly string[] Heroes = { "SonDaNhan", "SonTinh", "ThuyTinh", "AuCo", "HoTinh" };

    /// <summary>Picks five heroes, meets the opponent in the room and waits for the Play scene.</summary>
    public void ToPlay()
    {
        Pick(Heroes);
        Cmd("click Confirm");
        Cmd("type JoinRoomPanel_RoomId " + Room);
        Cmd("click JoinRoomPanel_Join");
        Opp.Join(Room);
        // Sent once this client is in the match, as a real opponent does.
        Until(() => NakamaServer.Instance.playerList != null);
        Opp.Send(OpCodes.SendHeroData, new PlayerHeroCardData { heroCardDataList = Heroes.Reverse().ToList() });
        Until(() => Find("=====Green_Side=====") != null);
    }

    /// <summary>Goes on to Setup with both sides dealt; the dice give this player the turn or not.</summary>
    public void ToSetup(bool myTurn)
    {
        ToPlay();
        // A tie rolls again, until the roll leaves room for the wanted order.
        for (int dice; ;)
        {
            dice = int.Parse(Opp.Next(OpCodes.GetDiceResult));
            var roll = Math.Clamp(myTurn ? dice - 1 : dice + 1, 1, 6);
            Opp.Send(OpCodes.GetDiceResult, roll);
            if (roll != dice) break;
        }
        Opp.Complete(Phase.Draw);
        Until(() => TurnManager.Instance.currentPhase == Phase.Setup && Hand("Player") == 5 && Hand("Opponent") == 5);
    }

    /// <summary>
    /// Plays the current phase with this player holding the turn: its plain move (a hero chosen in
    /// PreCombat, the switch-turn button), then the opponent's, until the next phase begins.
    /// </summary>
    public void Step(string hero = "SonDaNhan", string enemy = "HoTinh")
    {
        var phase = TurnManager.Instance.currentPhase;
        switch (phase)
        {
            case Phase.Setup:
            case Phase.NumberCard:
            case Phase.Battle:
                EndTurn();
                Opp.Turn(phase, true);
                break;
            case Phase.PreCombat:
                Cmd("click HeroCard_Player_" + hero);
                EndTurn();
                Opp.Send(OpCodes.PassSelectedHeroCardData, new Cards.CardData { name = enemy, isPlayer = true });
                Opp.Turn(phase, false);
                Opp.Send(OpCodes.ProgressToNextPhase, "");
                break;
            case Phase.Effect:
                Opp.Complete(phase);
                break;
            case Phase.CombatCalculation:
                Opp.Next(OpCodes.ProgressToNextPhase);
                Opp.Send(OpCodes.ProgressToNextPhase, "");
                Until(() => TurnManager.Instance.currentPhase == Phase.Draw);
                Opp.Complete(Phase.Draw);
                phase = Phase.Draw;
                break;
        }
        // The opponent's last message hands the turn back, except around combat.
        var mine = phase is not (Phase.Effect or Phase.Draw);
        Until(() => TurnManager.Instance.currentPhase != phase && (!mine || TurnManager.Instance.IsMyTurn()), 20);
    }

    /// <summary>Steps on until the phase is reached.</summary>
    public void StepTo(Phase phase, string hero = "SonDaNhan", string enemy = "HoTinh")
    {
        while (TurnManager.Instance.currentPhase != phase)
        {
            Step(hero, enemy);
        }
    }

    /// <summary>Clicks the switch-turn button and waits for the turn to pass.</summary>
    public static void EndTurn()
    {
        // The button comes back 350 ms into a new round.
        Until(() => Get<UnityEngine.UI.Button>("SwitchTurnButton").interactable);
        Cmd("click SwitchTurnButton");
        Until(() => !TurnManager.Instance.IsMyTurn());
    }

    /// <summary>The cards in a hand: its children less the one reserved child.</summary>
    public static int Hand(string side) => Find("Hand (" + side + ")").transform.childCount - 1;
}

/// <summary>The opponent, played by the test: a plain Nakama client in the same match.</summary>
public sealed class Opponent
{
    public readonly string Name;
    readonly ISocket socket;
    readonly ISession session;
    IMatch match;
    public readonly ConcurrentQueue<(long op, string json)> Received = new();

    public Opponent(string url, string name)
    {
        Name = name;
        var client = new Client(new Uri(url), "defaultkey");
        // Off the main thread: the engine drains its context only between frames.
        session = Task.Run(() => client.AuthenticateDeviceAsync("device-" + name + "-0000", name)).Result;
        socket = Socket.From(client);
        socket.ReceivedMatchState += state => Received.Enqueue((state.OpCode, Encoding.UTF8.GetString(state.State)));
        Task.Run(() => socket.ConnectAsync(session)).Wait();
    }

    public void Join(string room) => match = Task.Run(() => socket.CreateMatchAsync(room)).Result;

    public void Send(long op, object body) => Task.Run(() => socket.SendMatchStateAsync(match.Id, op, body as string ?? body.ToJson())).Wait();

    /// <summary>The opponent's turn: it completes the phase, moves on if asked, and passes the turn.</summary>
    public void Turn(Phase phase, bool progress)
    {
        Complete(phase);
        if (progress) Send(OpCodes.ProgressToNextPhase, "");
        Send(OpCodes.PassTurn, "{\"isMyTurn\":true}");
    }

    public void Complete(Phase phase) => Send(OpCodes.CompletePhase, "{\"phase\":\"" + phase + "\",\"complete\":true}");

    /// <summary>Waits (running frames) for the next message of that op code and returns its body.</summary>
    public string Next(long op)
    {
        string json = null;
        Game.Until(() => Received.Any(m => m.op == op));
        var kept = new ConcurrentQueue<(long, string)>();
        while (Received.TryDequeue(out var m))
        {
            if (json == null && m.op == op) json = m.json;
            else kept.Enqueue(m);
        }
        foreach (var m in kept) Received.Enqueue(m);
        return json;
    }
}
