// Stand-in for the Nakama game server: device auth, realtime socket, named relayed matches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace NakamaStandIn;

public static class Program
{
    // HMAC key for session tokens (the real server's default encryption key).
    static readonly byte[] Secret = Encoding.UTF8.GetBytes("defaultencryptionkey");
    /// <summary>
    /// Device-to-username records live only in memory and are lost when the process stops, unlike
    /// Nakama, which keeps accounts in its database.
    /// </summary>
    static readonly Dictionary<string, string> Devices = new();
    static readonly Dictionary<string, List<Conn>> Matches = new();
    static readonly JsonSerializerOptions Raw = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static string serverKey;

    public static int Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var urls = builder.Configuration["urls"] ?? "http://127.0.0.1:" + (builder.Configuration["port"] ?? "7350");
        serverKey = builder.Configuration["key"] ?? "defaultkey";
        if (urls.Split(';').Any(u => !Uri.TryCreate(u.Replace('*', 'x').Replace('+', 'x'), UriKind.Absolute, out var uri) || !uri.IsLoopback))
        {
            Console.Error.WriteLine("loopback addresses only: " + urls);
            return 1;
        }
        builder.WebHost.UseUrls(urls);
        var app = builder.Build();
        app.UseWebSockets();
        app.MapPost("/v2/account/authenticate/device", Authenticate);
        app.Map("/ws", Socket);
        app.Lifetime.ApplicationStarted.Register(() => Log("listening on " + urls + " key=" + serverKey));
        app.Run();
        return 0;
    }

    // Raw UTF-8 (emoji too): the client's token parse drops backslashes instead of unescaping.
    public static string Json(this JsonObject o)
    {
        return Regex.Replace(o.ToJsonString(Raw), @"(?<!\\)((?:\\\\)*)\\u(D[89AB]\w\w)\\u(D[C-F]\w\w)",
            m => m.Groups[1].Value + (char)Convert.ToInt32(m.Groups[2].Value, 16) + (char)Convert.ToInt32(m.Groups[3].Value, 16));
    }

    static void Log(string line) => Console.WriteLine("[nakama] " + line);

    // POST /v2/account/authenticate/device?create=true&username= with basic auth "serverKey:".
    static async Task Authenticate(HttpContext ctx)
    {
        var key = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(serverKey + ":"));
        if (ctx.Request.Headers.Authorization.ToString() != key)
        {
            await Fail(ctx, 401, 16, "Server key invalid");
            return;
        }
        string id = null;
        try
        {
            id = (string)(await JsonNode.ParseAsync(ctx.Request.Body))?["id"];
        }
        catch (Exception)
        {
        }
        if (id == null || id.Length < 10 || id.Length > 128)
        {
            await Fail(ctx, 400, 3, "Device ID invalid, must be 10-128 bytes.");
            return;
        }
        // A known device keeps its first username, as on the real server.
        string name = ctx.Request.Query["username"];
        bool created;
        lock (Devices)
        {
            // The create query flag is ignored, so an unknown device always gets an account here,
            // where Nakama answers with not found when create is false.
            created = !Devices.ContainsKey(id);
            if (created)
            {
                // A name already held by another device is accepted here, whereas Nakama rejects a
                // username that is already in use.
                Devices[id] = string.IsNullOrEmpty(name) ? "user" + Guid.NewGuid().ToString("N")[..8] : name;
            }
            name = Devices[id];
        }
        var uid = NameUuid("device/" + id);
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // Sessions last a fixed two hours here, while Nakama takes the token lifetime from its
        // configuration.
        var claims = new JsonObject { ["tid"] = Guid.NewGuid().ToString(), ["uid"] = uid, ["usn"] = name, ["exp"] = now + 7200, ["iat"] = now };
        var part = B64(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}")) + "." + B64(Encoding.UTF8.GetBytes(claims.Json()));
        var token = part + "." + B64(HMACSHA256.HashData(Secret, Encoding.UTF8.GetBytes(part)));
        Log($"auth {name} user={uid} created={created}");
        ctx.Response.ContentType = "application/json";
        // Only the session token and the created flag come back here, while Nakama's response also
        // carries a refresh token.
        await ctx.Response.WriteAsync(new JsonObject { ["token"] = token, ["created"] = created }.Json());
    }

    static Task Fail(HttpContext ctx, int status, int code, string message)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "application/json";
        return ctx.Response.WriteAsync(new JsonObject { ["error"] = message, ["code"] = code, ["message"] = message }.Json());
    }

    static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    // UUID v5 in the nil namespace, as the real server derives a match id from its name.
    static string NameUuid(string name)
    {
        var h = SHA1.HashData(new byte[16].Concat(Encoding.UTF8.GetBytes(name)).ToArray());
        h[6] = (byte)((h[6] & 0x0f) | 0x50);
        h[8] = (byte)((h[8] & 0x3f) | 0x80);
        var x = Convert.ToHexString(h, 0, 16).ToLowerInvariant();
        return $"{x[..8]}-{x[8..12]}-{x[12..16]}-{x[16..20]}-{x[20..]}";
    }

    // Claims of a valid, unexpired token, else null.
    static JsonNode Verify(string token)
    {
        var p = token?.Split('.');
        if (p == null || p.Length != 3 || B64(HMACSHA256.HashData(Secret, Encoding.UTF8.GetBytes(p[0] + "." + p[1]))) != p[2])
        {
            return null;
        }
        var s = p[1].Replace('-', '+').Replace('_', '/');
        var claims = JsonNode.Parse(Convert.FromBase64String(s.PadRight((s.Length + 3) / 4 * 4, '=')));
        return (long)claims["exp"] > DateTimeOffset.UtcNow.ToUnixTimeSeconds() ? claims : null;
    }

    // GET /ws?lang=&status=&token=
    static async Task Socket(HttpContext ctx)
    {
        var claims = Verify(ctx.Request.Query["token"]);
        if (claims == null || !ctx.WebSockets.IsWebSocketRequest)
        {
            ctx.Response.StatusCode = claims == null ? 401 : 400;
            return;
        }
        var c = new Conn { Ws = await ctx.WebSockets.AcceptWebSocketAsync(), UserId = (string)claims["uid"], Username = (string)claims["usn"], SessionId = Guid.NewGuid().ToString() };
        Log($"connect {c.Username} user={c.UserId} session={c.SessionId}");
        try
        {
            var buf = new byte[64 * 1024];
            var msg = new MemoryStream();
            while (true)
            {
                var r = await c.Ws.ReceiveAsync(buf, CancellationToken.None);
                if (r.MessageType == WebSocketMessageType.Close)
                {
                    break;
                }
                msg.Write(buf, 0, r.Count);
                if (r.EndOfMessage)
                {
                    await Handle(c, Encoding.UTF8.GetString(msg.ToArray()));
                    msg.SetLength(0);
                }
            }
        }
        catch (Exception)
        {
        }
        List<string> left;
        lock (Matches)
        {
            left = Matches.Where(m => m.Value.Contains(c)).Select(m => m.Key).ToList();
        }
        foreach (var id in left)
        {
            await Leave(c, id);
        }
        await c.Send(null);
        Log($"disconnect {c.Username} session={c.SessionId}");
    }

    static async Task Handle(Conn c, string text)
    {
        var env = JsonNode.Parse(text).AsObject();
        var cid = (string)env["cid"];
        var (kind, m) = env.FirstOrDefault(p => p.Key != "cid" && p.Value != null);
        switch (kind)
        {
            case "match_create":
                var name = (string)m["name"];
                await Join(c, cid, (string.IsNullOrEmpty(name) ? Guid.NewGuid().ToString() : NameUuid(name)) + ".", true);
                break;
            case "match_join":
                // Only joining by match id works here. Nakama also accepts a matchmaker token, but
                // this stub reads such a request as an empty id and answers with match not found.
                await Join(c, cid, (string)m["match_id"] ?? "", false);
                break;
            case "match_leave":
                await Leave(c, (string)m["match_id"] ?? "");
                await c.Send(new JsonObject { ["cid"] = cid });
                break;
            case "match_data_send":
                await Relay(c, m);
                break;
            // Every other realtime message, such as chat, status, matchmaker or RPC messages, gets
            // an error reply here, or no reply when it has no cid, unlike Nakama, which handles
            // them.
            default:
                if (cid != null)
                {
                    await c.Send(Error(cid, 1, "Not supported by the stand-in server: " + kind));
                }
                break;
        }
    }

    static JsonObject Error(string cid, int code, string message) =>
        new JsonObject { ["cid"] = cid, ["error"] = new JsonObject { ["code"] = code, ["message"] = message } };

    static JsonObject Presence(Conn c) => new JsonObject { ["user_id"] = c.UserId, ["session_id"] = c.SessionId, ["username"] = c.Username };

    static JsonObject PresenceEvent(string id, string field, Conn c) =>
        new JsonObject { ["match_presence_event"] = new JsonObject { ["match_id"] = id, [field] = new JsonArray(Presence(c)) } };

    // Create (by name) or join (by id): reply with the others and self; tell the others.
    static async Task Join(Conn c, string cid, string id, bool create)
    {
        Conn[] others = null;
        var isNew = false;
        lock (Matches)
        {
            if (create && !Matches.ContainsKey(id))
            {
                Matches[id] = new();
            }
            if (Matches.TryGetValue(id, out var list))
            {
                isNew = !list.Contains(c);
                if (isNew)
                {
                    list.Add(c);
                }
                others = list.Where(o => o != c).ToArray();
            }
        }
        if (others == null)
        {
            await c.Send(Error(cid, 4, "Match not found"));
            return;
        }
        if (isNew)
        {
            Log($"join {c.Username} match={id} players={others.Length + 1}");
        }
        var match = new JsonObject
        {
            ["match_id"] = id, ["authoritative"] = false, ["size"] = others.Length + 1,
            ["presences"] = new JsonArray(others.Select(o => (JsonNode)Presence(o)).ToArray()), ["self"] = Presence(c)
        };
        await c.Send(new JsonObject { ["cid"] = cid, ["match"] = match });
        if (isNew)
        {
            foreach (var o in others)
            {
                await o.Send(PresenceEvent(id, "joins", c));
            }
        }
    }

    static async Task Leave(Conn c, string id)
    {
        Conn[] rest;
        lock (Matches)
        {
            if (!Matches.TryGetValue(id, out var list) || !list.Remove(c))
            {
                return;
            }
            if (list.Count == 0)
            {
                Matches.Remove(id);
            }
            rest = list.ToArray();
        }
        Log($"leave {c.Username} match={id} players={rest.Length}");
        foreach (var o in rest)
        {
            await o.Send(PresenceEvent(id, "leaves", c));
        }
    }

    // Match data to the match's other players (or the listed ones), never back to the sender.
    static async Task Relay(Conn c, JsonNode m)
    {
        var id = (string)m["match_id"] ?? "";
        var only = (m["presences"] as JsonArray)?.Select(p => (string)p?["session_id"]).ToHashSet();
        Conn[] targets;
        lock (Matches)
        {
            targets = Matches.TryGetValue(id, out var list) && list.Contains(c) ? list.Where(o => o != c).ToArray() : new Conn[0];
        }
        foreach (var o in targets.Where(o => only == null || only.Count == 0 || only.Contains(o.SessionId)))
        {
            await o.Send(new JsonObject
            {
                ["match_data"] = new JsonObject
                {
                    ["match_id"] = id, ["presence"] = Presence(c), ["op_code"] = m["op_code"]?.DeepClone(), ["data"] = m["data"]?.DeepClone()
                }
            });
        }
    }
}

// One socket connection (one session).
class Conn
{
    public WebSocket Ws;
    public string UserId, Username, SessionId;
    public readonly SemaphoreSlim Lock = new(1, 1);

    // Sends are serialized per socket; null closes it; a dead socket drops the message.
    public async Task Send(JsonObject o)
    {
        await Lock.WaitAsync();
        try
        {
            if (o == null)
            {
                await Ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            }
            else if (Ws.State == WebSocketState.Open)
            {
                await Ws.SendAsync(Encoding.UTF8.GetBytes(o.Json()), WebSocketMessageType.Text, true, CancellationToken.None);
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            Lock.Release();
        }
    }
}
