// Stand-in for the Nakama game server: the realtime websocket (/ws) with named relayed matches,
// presence events and match data relayed between the members of a match.
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace NakamaStandIn;

public sealed class Connection
{
    public readonly WebSocket Socket;
    public readonly User User;
    public readonly string SessionId = Guid.NewGuid().ToString();
    public readonly HashSet<string> Matches = new HashSet<string>(); // guarded by Realtime's lock
    private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);

    public Connection(WebSocket socket, User user) { Socket = socket; User = user; }

    public JsonObject Presence() =>
        new JsonObject { ["user_id"] = User.Id, ["session_id"] = SessionId, ["username"] = User.Username };

    // One writer at a time per socket; a closed or broken socket just drops the message.
    public async Task Send(string json)
    {
        await sendLock.WaitAsync();
        try
        {
            if (Socket.State == WebSocketState.Open)
                await Socket.SendAsync(Encoding.UTF8.GetBytes(json), WebSocketMessageType.Text, true, CancellationToken.None);
        }
        catch (Exception e) when (e is WebSocketException or ObjectDisposedException or OperationCanceledException) { }
        finally { sendLock.Release(); }
    }

    public async Task Close()
    {
        await sendLock.WaitAsync();
        try
        {
            if (Socket.State is WebSocketState.Open or WebSocketState.CloseReceived)
                await Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
        }
        catch (Exception e) when (e is WebSocketException or ObjectDisposedException or OperationCanceledException) { }
        finally { sendLock.Release(); }
    }
}

public sealed class Realtime
{
    private const int MaxMessageBytes = 4 * 1024 * 1024;
    private readonly Accounts accounts;
    private readonly object gate = new object();
    private readonly Dictionary<string, List<Connection>> matches = new Dictionary<string, List<Connection>>();

    public Realtime(Accounts accounts) { this.accounts = accounts; }

    // GET /ws?lang=en&status=True&token=<jwt>: a bad token is refused with 401 before the upgrade.
    public async Task Handle(HttpContext ctx)
    {
        // Only the token parameter is read: lang and status are ignored, and a format=protobuf
        // request still gets JSON frames, unlike Nakama, which then speaks protobuf.
        var user = accounts.CheckToken(ctx.Request.Query["token"].ToString());
        if (user == null || !ctx.WebSockets.IsWebSocketRequest)
        {
            ctx.Response.StatusCode = user == null ? 401 : 400;
            ctx.Response.ContentType = "application/json";
            await ctx.Response.WriteAsync(user == null ? "{\"code\":16,\"message\":\"Auth token invalid\"}"
                                                       : "{\"code\":3,\"message\":\"WebSocket upgrade required\"}");
            return;
        }
        var conn = new Connection(await ctx.WebSockets.AcceptWebSocketAsync(), user);
        try
        {
            string text;
            while ((text = await Receive(conn.Socket)) != null) await Dispatch(conn, text);
        }
        catch (Exception e) when (e is WebSocketException or OperationCanceledException) { }
        finally
        {
            string[] joined;
            lock (gate) joined = conn.Matches.ToArray();
            foreach (var id in joined) await Leave(conn, id);
            await conn.Close();
        }
    }

    // One whole text message, or null when the peer closes (or sends too much).
    private static async Task<string> Receive(WebSocket socket)
    {
        var buffer = new byte[16 * 1024];
        using var message = new MemoryStream();
        while (true)
        {
            var result = await socket.ReceiveAsync(buffer, CancellationToken.None);
            if (result.MessageType == WebSocketMessageType.Close) return null;
            message.Write(buffer, 0, result.Count);
            if (message.Length > MaxMessageBytes) return null;
            if (result.EndOfMessage) return Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length);
        }
    }

    /// <summary>
    /// Only match_create and match_data_send are served; match_join, match_leave, ping and the
    /// other realtime envelopes that Nakama handles get an Unrecognized message error here.
    /// </summary>
    private async Task Dispatch(Connection conn, string text)
    {
        JsonObject envelope = null;
        try { envelope = JsonNode.Parse(text) as JsonObject; } catch (JsonException) { }
        string cid = Str(envelope?["cid"]);
        if (envelope?["match_create"] is JsonObject create)
        {
            string name = Str(create["name"]);
            string id = (string.IsNullOrEmpty(name) ? Guid.NewGuid().ToString() : NameUuid(name)) + ".";
            await Join(conn, cid, id);
        }
        else if (envelope?["match_data_send"] is JsonObject send)
            await Relay(conn, send);
        else
            await SendError(conn, cid, 1, "Unrecognized message.");
    }

    // Creates or joins the match, answers the joiner, then tells every member, joiner included.
    private async Task Join(Connection conn, string cid, string matchId)
    {
        List<Connection> members;
        bool isNew;
        lock (gate)
        {
            if (!matches.TryGetValue(matchId, out members)) matches[matchId] = members = new List<Connection>();
            isNew = !members.Contains(conn);
            if (isNew) { members.Add(conn); conn.Matches.Add(matchId); }
            members = members.ToList();
        }

        var others = new JsonArray(members.Where(m => m != conn).Select(m => (JsonNode)m.Presence()).ToArray());
        var match = new JsonObject { ["match_id"] = matchId, ["size"] = members.Count, ["presences"] = others, ["self"] = conn.Presence() };
        await conn.Send(new JsonObject { ["cid"] = cid, ["match"] = match }.ToJsonString());
        if (isNew) await Broadcast(members, PresenceEvent(matchId, "joins", conn));
    }

    private async Task Leave(Connection conn, string matchId)
    {
        List<Connection> rest = null;
        lock (gate)
        {
            if (matchId != null && matches.TryGetValue(matchId, out var members) && members.Remove(conn))
            {
                conn.Matches.Remove(matchId);
                if (members.Count == 0) matches.Remove(matchId);
                rest = members.ToList();
            }
        }
        if (rest != null) await Broadcast(rest, PresenceEvent(matchId, "leaves", conn));
    }

    // match_data_send -> match_data to every other member; ignored when not a member.
    private async Task Relay(Connection conn, JsonObject send)
    {
        // A presences list in match_data_send is ignored, so data goes to every other member,
        // where Nakama would deliver it only to the listed presences.
        string matchId = Str(send["match_id"]);
        List<Connection> targets;
        lock (gate)
        {
            if (matchId == null || !matches.TryGetValue(matchId, out var members) || !members.Contains(conn)) return;
            targets = members.Where(m => m != conn).ToList();
        }
        long.TryParse(Str(send["op_code"]), out long opCode);
        var data = new JsonObject { ["match_id"] = matchId, ["presence"] = conn.Presence(), ["op_code"] = opCode.ToString() };
        string payload = Str(send["data"]);
        if (!string.IsNullOrEmpty(payload)) data["data"] = payload;
        await Broadcast(targets, new JsonObject { ["match_data"] = data }.ToJsonString());
    }

    private static string PresenceEvent(string matchId, string kind, Connection who) =>
        new JsonObject
        {
            ["match_presence_event"] = new JsonObject { ["match_id"] = matchId, [kind] = new JsonArray(who.Presence()) }
        }.ToJsonString();

    private static Task Broadcast(IEnumerable<Connection> to, string json) => Task.WhenAll(to.Select(c => c.Send(json)));

    private static Task SendError(Connection conn, string cid, int code, string message)
    {
        var envelope = new JsonObject { ["error"] = new JsonObject { ["code"] = code, ["message"] = message } };
        if (cid != null) envelope["cid"] = cid;
        return conn.Send(envelope.ToJsonString());
    }

    // A string or number JSON value as text; null otherwise.
    private static string Str(JsonNode node) =>
        node is JsonValue v ? (v.TryGetValue(out string s) ? s : v.ToJsonString()) : null;

    // Deterministic name-based UUID (version 5: SHA-1 of the nil namespace followed by the name).
    private static string NameUuid(string name)
    {
        byte[] input = new byte[16 + Encoding.UTF8.GetByteCount(name)];
        Encoding.UTF8.GetBytes(name, 0, name.Length, input, 16);
        byte[] b = SHA1.HashData(input)[..16];
        b[6] = (byte)((b[6] & 0x0F) | 0x50);
        b[8] = (byte)((b[8] & 0x3F) | 0x80);
        string h = Convert.ToHexString(b).ToLowerInvariant();
        return $"{h[..8]}-{h[8..12]}-{h[12..16]}-{h[16..20]}-{h[20..]}";
    }
}
