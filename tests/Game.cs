using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

// The engine stand-in is one world of globals: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game API server stand-in on 127.0.0.1 once, points the scripts at it, and plays the
/// example's scenes through the engine stand-in's input.
/// </summary>
static class Game
{
    const string url = "http://127.0.0.1:5081";
    static readonly Process server;
    static readonly List<string> serverOutput = new List<string>();
    static readonly HttpClient http = new HttpClient();

    static Game()
    {
        Environment.SetEnvironmentVariable("GAME_API_URL", url);
        string bin = AppContext.BaseDirectory;
        string root = bin.Substring(0, bin.LastIndexOf("/tests/"));
        string dll = Path.Combine(root, "stubs/GameServer/bin", new DirectoryInfo(Path.TrimEndingDirectorySeparator(bin)).Parent.Name, "net10.0/GameServer.dll");
        server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {url}") { RedirectStandardOutput = true });
        server.OutputDataReceived += (sender, line) => { lock (serverOutput) serverOutput.Add(line.Data); };
        server.BeginOutputReadLine();
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => server.Kill();
        for (int i = 0; ; i++)
        {
            try
            {
                new TcpClient("127.0.0.1", 5081).Dispose();
                break;
            }
            catch (SocketException) when (i < 300)
            {
                Thread.Sleep(100);
            }
        }
        Scenes.Register();
    }

    /// <summary>
    /// Starts the player afresh; with keepPrefs the saved session stays. Returns the last screen.
    /// </summary>
    public static string Start(bool keepPrefs = false, params string[] args)
    {
        if (!keepPrefs)
            PlayerPrefs.DeleteAll();
        GameValues.coinsColectedInLevel.Clear();
        GameValues.GameMode = "normal";
        GameValues.isMusicMuted = GameValues.isSFXmuted = false;
        return Last(Player.Start("MainMenu", args));
    }

    /// <summary>
    /// Runs the lines of input; returns the last screen printed.
    /// </summary>
    public static string Do(params string[] lines)
    {
        string screens = "";
        foreach (string line in lines)
            screens += Player.Input(line);
        return Last(screens);
    }

    static string Last(string screens)
    {
        return screens.Substring(screens.LastIndexOf("===="));
    }

    public static string NewEmail()
    {
        return Guid.NewGuid().ToString("N") + "@test.example";
    }

    /// <summary>
    /// The code the server printed for the e-mail.
    /// </summary>
    public static string CodeFor(string email)
    {
        for (int i = 0; i < 100; i++)
        {
            lock (serverOutput)
            {
                string line = serverOutput.LastOrDefault(l => l != null && l.StartsWith("Sign-in code for " + email + ": "));
                if (line != null)
                    return line.Substring(line.Length - 6);
            }
            Thread.Sleep(50);
        }
        throw new TimeoutException("no code for " + email);
    }

    /// <summary>
    /// Starts afresh and signs a new user in through the e-mail and code dialogs.
    /// </summary>
    public static string SignIn(params string[] args)
    {
        string email = NewEmail();
        Start(false, args);
        Do("type Email " + email, "click SubmitEmail");
        return Do("type Code " + CodeFor(email), "click SubmitCode");
    }

    /// <summary>
    /// Signs in and starts the level from the level selection.
    /// </summary>
    public static string Play(int level = 1, params string[] args)
    {
        SignIn(args);
        return Do("click PlayButton", "click LevelButton(Clone) " + level);
    }

    public static string Text(string name)
    {
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    /// <summary>
    /// A user made straight on the server, with the coins collected in one game.
    /// </summary>
    public static void UserWithCoins(int coins)
    {
        string email = NewEmail();
        Post("/otp", new JObject { ["email"] = email }, null);
        AddCoins((string)Post("/otp/verify", new JObject { ["email"] = email, ["otp"] = CodeFor(email) }, null)["sesstion"]["accessToken"], coins);
    }

    /// <summary>
    /// The coins collected in one game, sent straight to the server for the session's user.
    /// </summary>
    public static void AddCoins(string token, int coins)
    {
        string id = (string)Post("/game", new JObject { ["level"] = 1 }, token)["game"]["id"];
        JArray coinList = new JArray(Enumerable.Range(0, coins).Select(c => new JObject { ["section"] = "moon" }));
        Send(HttpMethod.Put, "/game/" + id, new JObject { ["state"] = new JObject { ["coinsColectedInLevel"] = coinList, ["levelsCleard"] = new JArray() } }, token);
    }

    static JObject Post(string path, JObject body, string token)
    {
        string text = Send(HttpMethod.Post, path, body, token);
        return text == "" ? null : JObject.Parse(text);
    }

    static string Send(HttpMethod method, string path, JObject body, string token)
    {
        HttpRequestMessage request = new HttpRequestMessage(method, url + path) { Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json") };
        if (token != null)
            request.Headers.Add("session-token", token);
        HttpResponseMessage response = http.Send(request);
        response.EnsureSuccessStatusCode();
        return response.Content.ReadAsStringAsync().Result;
    }
}
