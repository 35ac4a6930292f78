/*
 * Drives the main menu through text commands and checks the screen text that comes back, along
 * with the static state on APImanager, GameValues and PlayerPrefs. Each test calls Game.Start or
 * Game.SignIn before acting, after seeding any prefs or users it needs. Commands such as "type
 * Email ..." or "click SubmitCode" go through Game.Do or Player.Input. Several tests also walk the
 * scene hierarchy by child index, so they depend on the order in which the menu prefabs lay out
 * their children.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests
{
    /// <summary>
    /// Returns the first screen of a multi-screen dump. Searching from index 4 skips the first
    /// "====" marker so the search finds the second one. For "==== A\nx\n==== B" the result is
    /// "==== A\nx\n". If no second marker exists, IndexOf gives -1 and Substring throws.
    /// </summary>
    static string First(string screens)
    {
        return screens.Substring(0, screens.IndexOf("====", 4));
    }

    [Fact]
    public void SignInWithAnEmailCode()
    {
        string email = Game.NewEmail();
        Game.Start();

        // Typing into a field returns the redrawn screen, which reports the submit button's
        // enabled state.
        Assert.Contains("SubmitEmail (enabled)", Game.Do("type Email " + email));
        string screen = Game.Do("click SubmitEmail");
        Assert.Contains("VerifyDialog", screen);
        Assert.DoesNotContain("EmailDialog", screen);
        Assert.Contains("SubmitCode (enabled)", Game.Do("type Code " + Game.CodeFor(email)));
        screen = Game.Do("click SubmitCode");

        Assert.DoesNotContain("EmailDialog", screen);
        Assert.DoesNotContain("VerifyDialog", screen);
        Assert.NotNull(APImanager.user.id);
        Assert.NotNull(APImanager.wallet);
        Assert.Empty(GameValues.state.levelsCleard);
        Assert.Contains(APImanager.sesstion.accessToken, PlayerPrefs.GetString("sesstion"));
    }

    [Fact]
    public void EmailCodeAndNameButtonsEnableOnlyOnValidInput()
    {
        string email = Game.NewEmail();
        Game.Start();
        // One input has no dot and the other has no @, and both must leave the button disabled.
        Assert.Contains("SubmitEmail (disabled)", Game.Do("type Email a@bc"));
        Assert.Contains("SubmitEmail (disabled)", Game.Do("type Email ab.c"));
        Game.Do("type Email " + email, "click SubmitEmail");
        // Codes of five and seven digits must both keep SubmitCode disabled.
        Assert.Contains("SubmitCode (disabled)", Game.Do("type Code 12345"));
        Assert.Contains("SubmitCode (disabled)", Game.Do("type Code 1234567"));
        Game.Do("type Code " + Game.CodeFor(email), "click SubmitCode", "click ProfileButton", "click StatsButton");

        // A name without a digit stays disabled and the same name with one appended is accepted.
        Assert.Contains("ChangeName (disabled)", Game.Do("type NewName player"));
        Assert.Contains("ChangeName (enabled)", Game.Do("type NewName player1"));
    }

    [Fact]
    public void AWrongCodeShowsTheNoticeAndTheCodeCanBeTriedAgain()
    {
        string email = Game.NewEmail();
        Game.Start();
        Game.Do("type Email " + email, "click SubmitEmail");
        // Picks a code that surely differs from the real one: if the real code is 000000, 111111
        // is used instead.
        string wrong = Game.CodeFor(email) == "000000" ? "111111" : "000000";

        string screen = Game.Do("type Code " + wrong, "click SubmitCode");
        Assert.Contains("InvalidCodeText \"Invalid code\"", screen);
        Assert.DoesNotContain("EmailDialog", screen);
        Assert.Null(APImanager.sesstion);

        // Retyping the code must clear the notice before any new submit.
        Assert.DoesNotContain("InvalidCode", Game.Do("type Code " + Game.CodeFor(email)));
        Assert.DoesNotContain("VerifyDialog", Game.Do("click SubmitCode"));
        Assert.NotNull(APImanager.sesstion);
    }

    [Fact]
    public void ASavedSessionIsCheckedWithTheServerAtStart()
    {
        Game.SignIn();
        string id = APImanager.user.id;
        // Clearing the in-memory user, wallet and state means the restart can only refill them
        // from the server, using the session kept in prefs.
        APImanager.user = null;
        APImanager.wallet = null;
        GameValues.state = null;

        string screen = Game.Start(keepPrefs: true);

        Assert.DoesNotContain("EmailDialog", screen);
        Assert.Equal(id, APImanager.user.id);
        Assert.NotNull(APImanager.wallet);
        Assert.NotNull(GameValues.state);
    }

    [Fact]
    public void ARefusedSavedSessionShowsTheEmailStep()
    {
        // Seeds a saved session whose token the server does not know, so the startup check must
        // fail and fall back to the email step.
        PlayerPrefs.SetString("sesstion", "{\"accessToken\":\"unknown\"}");

        Assert.Contains("EmailDialog", Game.Start(keepPrefs: true));
    }

    [Fact]
    public void TheLoadingOverlayShowsWhileARequestRunsInBothScenes()
    {
        Game.SignIn();
        Game.Do("click PlayButton");

        // Player.Input returns every screen drawn during the command, each headed "====
        // SceneName". The first screen is captured while the request is still running.
        string screens = Player.Input("click LevelButton(Clone)");
        Assert.StartsWith("==== MainMenu", screens);
        Assert.Contains("LoadingOverLay", First(screens));

        screens = Player.Input("click EndLevel");
        Assert.StartsWith("==== Gameplay", screens);
        Assert.Contains("LoadingOverLay", First(screens));
        // Every screen after the first must have the overlay gone again once the request has
        // finished.
        Assert.DoesNotContain("LoadingOverLay", screens.Substring(First(screens).Length));
    }

    [Fact]
    public void MenuDialogsOpenAndCloseFromTheirButtons()
    {
        Game.SignIn();

        Assert.Contains("LogOutDialog", Game.Do("click LogoutButton"));
        Assert.DoesNotContain("LogOutDialog", Game.Do("click LogoutNo"));
        Assert.Contains("QuitGameDialog", Game.Do("click QuitButton"));
        Assert.DoesNotContain("QuitGameDialog", Game.Do("click QuitNo"));
        Game.Do("click ProfileButton");
        Assert.Contains("StatsDialog", Game.Do("click StatsButton"));
        Assert.DoesNotContain("StatsDialog", Game.Do("click CloseStats"));
        Assert.Contains("DepositeDialog", Game.Do("click DepositeButton"));
        Assert.DoesNotContain("DepositeDialog", Game.Do("click CloseDeposite"));
    }

    [Fact]
    public void StatsShowTheUserAndANewNameIsStored()
    {
        Game.SignIn();
        Game.Do("click ProfileButton", "click StatsButton");
        Assert.Equal(APImanager.user.username, Game.Text("UserName"));
        Assert.Equal("0", Game.Text("Coins"));

        string screen = Game.Do("type NewName newname1", "click ChangeName");

        Assert.Equal("newname1", Game.Text("UserName"));
        Assert.Contains("NewName <>", screen);
        Game.Start(keepPrefs: true);
        Assert.Equal("newname1", APImanager.user.username);
    }

    [Fact]
    public void LevelSelectionUnlocksTheClearedLevelsAndTheNextAndCountsCoins()
    {
        Game.SignIn();
        // With level 1 cleared, exactly levels 1 and 2 must be clickable and the other 34 of the
        // 36 must be locked. The 36 split into sections of 12, which the Take/Skip sums below
        // mirror.
        GameValues.state.levelsCleard.Add(new LevelCleared(1, 2, 2));
        GameValues.state.coinsColected.Add(new CoinCollected { section = "moon" });
        GameValues.state.coinsColected.Add(new CoinCollected { section = "moon" });

        string screen = Game.Do("click PlayButton");

        // Splitting on a marker and subtracting one counts its occurrences: three pieces mean two
        // matches.
        Assert.Equal(2, screen.Split("LevelButton(Clone) (enabled)").Length - 1);
        Assert.Equal(34, screen.Split("LockedLevelButton(Clone)").Length - 1);
        // Each section's available total is the obstacle count summed over its 12 levels.
        Assert.Equal(GameValues.obstaclePerLevel.Take(12).Sum().ToString(), Game.Text("MoonAvailable"));
        Assert.Equal(GameValues.obstaclePerLevel.Skip(12).Take(12).Sum().ToString(), Game.Text("MarsAvailable"));
        Assert.Equal(GameValues.obstaclePerLevel.Skip(24).Sum().ToString(), Game.Text("SpaceStationAvailable"));
        // Coins are counted per section string, so two "moon" coins give MoonCoins 2 and MarsCoins
        // 0.
        Assert.Equal("2", Game.Text("MoonCoins"));
        Assert.Equal("0", Game.Text("MarsCoins"));

        // Clearing level 2 must unlock level 3, and the list is only rebuilt when the selection is
        // closed and reopened.
        GameValues.state.levelsCleard.Add(new LevelCleared(2, 1, 0));
        screen = Game.Do("click CloseLevelSelection", "click PlayButton");
        Assert.Equal(3, screen.Split("LevelButton(Clone) (enabled)").Length - 1);
    }

    static GameObject LevelButton(int level)
    {
        // Maps a 1-based level to a button by index: 12 levels per page, rows of 4. For level 11,
        // (11-1)/12 = 0 gives MoonPage, 10%12/4 = 2 gives row 2, and 10%4 = 2 gives column 2.
        // Level 13 lands on MarsPage, row 0, column 0.
        string page = new[] { "MoonPage", "MarsPage", "SpaceStationPage" }[(level - 1) / 12];
        return GameObject.Find(page).transform.GetChild((level - 1) % 12 / 4).GetChild((level - 1) % 4).gameObject;
    }

    static string Sprite(GameObject button, int child, int image)
    {
        // Reads the sprite name of an Image two levels down: child picks the stars or digits
        // group, and image picks the element inside it.
        return button.transform.GetChild(child).GetChild(image).GetComponent<Image>().sprite.name;
    }

    [Fact]
    public void LevelButtonsShowStarsAndTwoDigitNumbersAndLockedOnesDoNotClick()
    {
        Game.SignIn();
        // Clears levels 1 to 10. Level 9 gets 5 instead of 2, and the assertions below expect
        // three filled stars for it.
        for (int level = 1; level <= 10; level++)
            GameValues.state.levelsCleard.Add(new LevelCleared(level, level == 9 ? 5 : 2, 0));

        string screen = Game.Do("click PlayButton");

        Assert.Equal(new[] { "StarFilled", "StarFilled", "StarEmpty" }, Enumerable.Range(0, 3).Select(k => Sprite(LevelButton(2), 0, k)));
        Assert.Equal(new[] { "StarFilled", "StarFilled", "StarFilled" }, Enumerable.Range(0, 3).Select(k => Sprite(LevelButton(9), 0, k)));
        // A one-digit level shows a single digit sprite and hides the second digit image, while
        // level 11 shows both.
        Assert.Equal("Digit9", Sprite(LevelButton(9), 1, 0));
        Assert.False(LevelButton(9).transform.GetChild(1).GetChild(1).gameObject.activeSelf);
        Assert.Equal(new[] { "Digit1", "Digit1" }, new[] { Sprite(LevelButton(11), 1, 0), Sprite(LevelButton(11), 1, 1) });
        Assert.True(LevelButton(11).transform.GetChild(1).GetChild(1).gameObject.activeSelf);
        // With 10 cleared, 11 is the next open level, so 12 must be a locked button.
        Assert.Equal("LockedLevelButton(Clone)", LevelButton(12).name);
        // A locked button must refuse the click and leave the active scene unchanged.
        Assert.Contains("is not interactable", Player.Input("click LockedLevelButton(Clone)"));
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LeaderboardRanksThePlayersAndMarksTheSignedInOne()
    {
        // Three users with 1 coin each, plus 1234 coins for the signed-in user, put that user in
        // first place.
        for (int i = 0; i < 3; i++)
            Game.UserWithCoins(1);
        Game.SignIn();
        Game.AddCoins(APImanager.sesstion.accessToken, 1234);

        Game.Do("click LeaderBoardButton");

        Transform rows = GameObject.Find("Content").transform;
        string[] ranks = { "1ST", "2ND", "3RD", "4" };
        for (int i = 0; i < 4; i++)
        {
            Text rank = rows.GetChild(i).GetChild(0).GetComponent<Text>();
            Assert.Equal(ranks[i], rank.text);
            // Ranks 1 to 3 read 1ST, 2ND, 3RD in yellow, and later ranks show the plain number in
            // white.
            Assert.Equal(i < 3 ? Color.yellow : Color.white, rank.color);
        }
        Assert.Equal(APImanager.user.username, rows.GetChild(0).GetChild(1).GetComponent<Text>().text);
        // Coin totals are formatted with a thousands separator.
        Assert.Equal("1,234", rows.GetChild(0).GetChild(2).GetComponent<Text>().text);
        Color owner = rows.GetChild(0).GetComponent<Image>().color;
        Assert.NotEqual(owner, rows.GetChild(1).GetComponent<Image>().color);

        Game.Do("click CloseLeaderBoard");
        // Closing the leaderboard must remove its rows. After reopening, the content height must
        // be 75 per row.
        Assert.Empty(rows);
        Game.Do("click LeaderBoardButton");
        Assert.Equal(75 * rows.Cast<Transform>().Count(), ((RectTransform)rows).sizeDelta.y);
    }

    [Fact]
    public void APlayerWhoIsNotListedGetsAnExtraFirstRowWithTheServerRank()
    {
        // Ten users with 1000 coins each rank above the new user, so the signed-in player is
        // absent from the listed rows.
        for (int i = 0; i < 10; i++)
            Game.UserWithCoins(1000);
        Game.SignIn();

        Game.Do("click LeaderBoardButton");

        Transform rows = GameObject.Find("Content").transform;
        // Rows 1 to 10 are the listed players. The extra row 0 carries the player's own server
        // rank, which must be above 10.
        Assert.Equal(11, rows.Cast<Transform>().Count());
        Assert.True(int.Parse(rows.GetChild(0).GetChild(0).GetComponent<Text>().text) > 10);
        Assert.Equal(APImanager.user.username, rows.GetChild(0).GetChild(1).GetComponent<Text>().text);
        Assert.Equal("1ST", rows.GetChild(1).GetChild(0).GetComponent<Text>().text);
    }

    [Fact]
    public void LogoutClearsTheUserAndShowsTheEmailStep()
    {
        Game.SignIn();
        // Opens Profile and level selection first, so logging out has to close both.
        Game.Do("click ProfileButton", "click PlayButton", "click LogoutButton");

        string screen = Game.Do("click LogoutYes");

        Assert.Null(APImanager.user);
        Assert.Null(APImanager.sesstion);
        // The wallet is reset to a zero balance rather than set to null.
        Assert.Equal("0", APImanager.wallet.balance);
        Assert.Empty(GameValues.state.levelsCleard);
        Assert.Equal("", PlayerPrefs.GetString("sesstion"));
        // The two-space indent matches a panel line in the screen dump, so these checks confirm
        // the panels are gone.
        Assert.DoesNotContain("\n  Profile\n", screen);
        Assert.DoesNotContain("\n  LevelSelection\n", screen);
        Assert.Contains("StartMenu", screen);
        Assert.Contains("Email <>", screen);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        Game.Start();
        TextReader input = Console.In;
        TextWriter output = Console.Out;
        StringWriter screens = new StringWriter();
        // Console input and output are swapped so that Player.Run reads the scripted commands and
        // its printed screens can be counted. The finally restores both even if Run throws.
        Console.SetIn(new StringReader("click QuitButton\nclick QuitYes\nclick QuitButton\n"));
        Console.SetOut(screens);
        try
        {
            Player.Run("MainMenu", new string[0]);
        }
        finally
        {
            Console.SetIn(input);
            Console.SetOut(output);
        }

        Assert.True(Player.quit);
        // Counts how many MainMenu screens were printed before the run ended.
        Assert.Equal(3, screens.ToString().Split("==== MainMenu").Length - 1);
    }
}
