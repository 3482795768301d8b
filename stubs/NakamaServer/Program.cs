// Stand-in for the Nakama game server: entry point and the HTTP device-authentication endpoint.
// Start with: dotnet run --project stubs/NakamaServer -- --urls http://127.0.0.1:7350
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using NakamaStandIn;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
const string serverKey = "defaultkey";
var accounts = new Accounts();
var realtime = new Realtime(accounts);

app.UseWebSockets();

app.MapPost("/v2/account/authenticate/device", async (HttpContext ctx) =>
{
    if (!HasServerKey(ctx.Request.Headers.Authorization.ToString(), serverKey))
        return Error(401, 16, "Server key invalid");

    string deviceId = null;
    try
    {
        var body = await JsonNode.ParseAsync(ctx.Request.Body);
        if (body is JsonObject obj && obj["id"] is JsonValue id && id.TryGetValue(out string s)) deviceId = s;
    }
    catch (JsonException) { }
    // Any non-empty device ID passes here, while Nakama refuses IDs shorter than 10 or longer than
    // 128 bytes with an invalid-argument error.
    if (string.IsNullOrEmpty(deviceId)) return Error(400, 3, "Device ID is required.");

    var (result, user, created) = accounts.AuthenticateDevice(deviceId, ctx.Request.Query["username"].ToString());
    if (result == AuthResult.UsernameTaken) return Error(409, 6, "Username is already in use.");

    var answer = new JsonObject
    {
        ["token"] = accounts.MakeToken(user, refresh: false),
        ["refresh_token"] = accounts.MakeToken(user, refresh: true),
    };
    if (created) answer["created"] = true;
    return Results.Content(answer.ToJsonString(), "application/json");
});

app.Map("/ws", realtime.Handle);

app.Run();

// "Basic base64(key:)" -> the key must match the server key.
static bool HasServerKey(string header, string serverKey)
{
    if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return false;
    try
    {
        string pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
        int colon = pair.IndexOf(':');
        return (colon < 0 ? pair : pair.Substring(0, colon)) == serverKey;
    }
    catch (FormatException) { return false; }
}

static IResult Error(int status, int code, string message) =>
    Results.Content(new JsonObject { ["code"] = code, ["message"] = message }.ToJsonString(), "application/json",
        Encoding.UTF8, status);
