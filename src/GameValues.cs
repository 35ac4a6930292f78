using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Game state shared across scenes.
/// </summary>
public static class GameValues
{
    // Replaced by the server's state at sign-in.
    public static SaveData state = new SaveData();
    public static List<CoinCollected> coinsColectedInLevel = new List<CoinCollected>();
    public static GameData gameData;
    public static string GameMode = "normal";
    public static int currLevel;
    // Three pages of twelve levels.
    public static int maxLevel = 36;
    // Coins to collect in each level, levels 1-36.
    public static int[] obstaclePerLevel = {
        3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8,
        4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9,
        5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10
    };
    public static bool isMusicMuted = false;
    public static bool isSFXmuted = false;

    public static void LoadLevel(string id, int seed, int level)
    {
        gameData = new GameData(id, seed, level);
        currLevel = level;
        SceneManager.LoadScene("Gameplay");
    }

    /// <summary>
    /// A level is listed once; cleared again, it keeps its best stars.
    /// </summary>
    public static void ClearLevel(int level, int stars, int coinsColected)
    {
        LevelCleared cleared = state.levelsCleard.Find(x => x.level == level);
        if (cleared == null)
        {
            state.levelsCleard.Add(new LevelCleared(level, stars, coinsColected));
        }
        else if (stars > cleared.stars)
        {
            cleared.stars = stars;
        }
    }
}
