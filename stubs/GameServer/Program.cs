// Stands in for the game's API server (a game's server is not rebuilt here): only the calls the
// scripts make, with the same JSON keys, state in memory. Start it on loopback, for example with
// --urls http://127.0.0.1:5080. POST /otp prints the sign-in code here in place of an e-mail.
var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();

var codes = new Dictionary<string, string>();
var accounts = new Dictionary<string, Account>();
var sessions = new Dictionary<string, Account>();
var games = new Dictionary<string, Account>();
var gate = new SemaphoreSlim(1);

// One request at a time, so the state in memory needs no other lock.
app.Use(async (context, next) =>
{
    await gate.WaitAsync();
    try { await next(); } finally { gate.Release(); }
});

Account Me(HttpRequest request) => sessions.GetValueOrDefault(request.Headers["session-token"].ToString());

object SignedIn(Account account, string token) =>
    new { sesstion = new { accessToken = token }, user = account.User, wallet = account.Wallet, state = account.State };

app.MapPost("/otp", (OtpRequest body) =>
{
    codes[body.Email] = Random.Shared.Next(1000000).ToString("D6");
    Console.WriteLine($"Sign-in code for {body.Email}: {codes[body.Email]}");
    return Results.Ok();
});

app.MapPost("/otp/verify", (OtpRequest body) =>
{
    if (body.Email == null || !codes.TryGetValue(body.Email, out var code) || code != body.Otp)
        return Results.Unauthorized();
    codes.Remove(body.Email);
    if (!accounts.TryGetValue(body.Email, out var account))
    {
        account = new Account { User = new User { Id = Guid.NewGuid().ToString("N"), Username = "player" + (accounts.Count + 1) } };
        accounts[body.Email] = account;
    }
    var token = Guid.NewGuid().ToString("N");
    sessions[token] = account;
    return Results.Ok(SignedIn(account, token));
});

app.MapGet("/user/me", (HttpRequest request) =>
    Me(request) is { } me ? Results.Ok(SignedIn(me, request.Headers["session-token"])) : Results.Unauthorized());

app.MapPut("/user/me", (HttpRequest request, NewName body) =>
{
    if (Me(request) is not { } me)
        return Results.Unauthorized();
    me.User.Username = body.Username;
    return Results.Ok(new { user = me.User });
});

app.MapPost("/game", (HttpRequest request, NewGame body) =>
{
    if (Me(request) is not { } me)
        return Results.Unauthorized();
    var id = Guid.NewGuid().ToString("N");
    games[id] = me;
    return Results.Ok(new { game = new { id, seed = Random.Shared.Next(), level = body.Level } });
});

// A level is kept once with its best stars; each coin is added to the collected coins and the balance.
app.MapPut("/game/{id}", (HttpRequest request, string id, EndGame body) =>
{
    if (Me(request) is not { } me)
        return Results.Unauthorized();
    if (!games.ContainsKey(id))
        return Results.NotFound();
    foreach (var level in body.State.LevelsCleard)
    {
        var kept = me.State.LevelsCleard.Find(l => l.Level == level.Level);
        if (kept == null)
            me.State.LevelsCleard.Add(level);
        else
            kept.Stars = Math.Max(kept.Stars, level.Stars);
    }
    me.State.CoinsColected.AddRange(body.State.CoinsColectedInLevel);
    me.User.CoinsBalance += body.State.CoinsColectedInLevel.Count;
    return Results.Ok();
});

app.MapPut("/global-state", (HttpRequest request) => Me(request) == null ? Results.Unauthorized() : Results.Ok());

app.MapGet("/user/leaderboard2", (HttpRequest request) =>
{
    if (Me(request) is not { } me)
        return Results.Unauthorized();
    var ranked = accounts.Values.Select(a => a.User).OrderByDescending(u => u.CoinsBalance).ToList();
    return Results.Ok(new
    {
        leaderboard = ranked.Take(10),
        currentuser = new { user = me.User, rank = (ranked.IndexOf(me.User) + 1).ToString() }
    });
});

app.Run();

class OtpRequest { public string Email { get; set; } public string Otp { get; set; } }
class NewName { public string Username { get; set; } }
class NewGame { public int Level { get; set; } }
class EndGame { public GameState State { get; set; } }
class GameState { public List<Coin> CoinsColectedInLevel { get; set; } = new(); public List<LevelCleared> LevelsCleard { get; set; } = new(); }
class User { public string Id { get; set; } public string Username { get; set; } public int CoinsBalance { get; set; } }
class Wallet { public string Balance { get; set; } = "0"; public string Address { get; set; } = Guid.NewGuid().ToString("N"); }
class LevelCleared { public int Level { get; set; } public int Stars { get; set; } public int CoinsColected { get; set; } }
class Coin { public string Section { get; set; } }
class SaveData { public List<LevelCleared> LevelsCleard { get; set; } = new(); public List<Coin> CoinsColected { get; set; } = new(); }
class Account { public User User { get; set; } public Wallet Wallet { get; set; } = new(); public SaveData State { get; set; } = new(); }
