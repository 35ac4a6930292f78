using System.Collections.Generic;

/// <summary>
/// Shapes of the JSON the game API server sends and reads. Field names are the JSON keys.
/// </summary>
[System.Serializable]
public class Sesstion
{
    public string accessToken;
}

[System.Serializable]
public class User
{
    public string id;
    public string username;
    public int coinsBalance;
}

[System.Serializable]
public class Wallet
{
    public string balance;
    public string address;
    public Wallet(string balance, string address)
    {
        this.balance = balance;
        this.address = address;
    }
}

[System.Serializable]
public class LevelCleared
{
    public int level;
    public int stars;
    public int coinsColected;
    public LevelCleared(int level, int stars, int coinsColected)
    {
        this.level = level;
        this.stars = stars;
        this.coinsColected = coinsColected;
    }
}

/// <summary>
/// One coin, in the section "moon", "mars" or "spaceStation".
/// </summary>
[System.Serializable]
public class CoinCollected
{
    public string section;
}

[System.Serializable]
public class SaveData
{
    public List<LevelCleared> levelsCleard = new List<LevelCleared>();
    public List<CoinCollected> coinsColected = new List<CoinCollected>();
}

/// <summary>
/// Response body of POST /otp/verify and GET /user/me.
/// </summary>
[System.Serializable]
public class OtpResponce
{
    public Sesstion sesstion;
    public User user;
    public Wallet wallet;
    public SaveData state;
}

[System.Serializable]
public class CurrentUser
{
    public User user;
    public string rank;
}

/// <summary>
/// Response body of GET /user/leaderboard2.
/// </summary>
[System.Serializable]
public class LeaderBoardResponse
{
    public List<User> leaderboard;
    public CurrentUser currentuser;
}
