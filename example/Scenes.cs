/*
 * Register stores the two builder methods in Player.scenes under their scene names, and each
 * builder makes that scene's objects from nothing. A few helpers do all the building. Make creates
 * a named GameObject under a parent and sets its own active flag. Button, Text and Input each add
 * one UI component on a new child object. Set writes a script's serialized field by reflection.
 * Panels, dialogs and prefabs are made inactive and stay so until a button shows them. Each field
 * name passed to Set must match the script's declaration exactly.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scenes "MainMenu" and "Gameplay" in code, as Unity would load them from their scene
/// files: the scripts' objects under the names they look up, their serialized fields set and their
/// buttons wired as the inspector would. Dialogs and panels start hidden.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Program calls this before Player.Run, so "MainMenu" can be built first, and "Gameplay" can
    /// be built later when GameValues.LoadLevel loads it by the same key.
    /// </summary>
    public static void Register()
    {
        Player.scenes["MainMenu"] = MainMenu;
        Player.scenes["Gameplay"] = Gameplay;
    }

    static void MainMenu()
    {
        GameObject apiManager = new GameObject("APIManager");
        APImanager api = apiManager.AddComponent<APImanager>();
        DialogManager dialogs = apiManager.AddComponent<DialogManager>();
        UImanager ui = new GameObject("UIManager").AddComponent<UImanager>();
        Transform canvas = new GameObject("Canvas").transform;

        // Only StartMenu starts active; Profile, LevelSelection and LeaderBoardPanel stay hidden
        // until the buttons below call SetActive(true) on them.
        GameObject startMenu = Make("StartMenu", canvas);
        GameObject profile = Make("Profile", canvas, false);
        GameObject levelSelection = Make("LevelSelection", canvas, false);
        GameObject leaderBoardPanel = Make("LeaderBoardPanel", canvas, false);
        // Showing a panel this way runs OnEnable on the behaviours that become active under it,
        // such as PageManager and LeaderBoard; the Close buttons hide the panels again.
        Button("PlayButton", startMenu, () => levelSelection.SetActive(true));
        Button("ProfileButton", startMenu, () => profile.SetActive(true));
        Button("LeaderBoardButton", startMenu, () => leaderBoardPanel.SetActive(true));
        Button("LogoutButton", startMenu, dialogs.ShowComfirmLogoutDialog);
        Button("QuitButton", startMenu, dialogs.ShowConfirmeQuitGame);
        Button("StatsButton", profile, dialogs.ShowStatsDialog);
        Button("DepositeButton", profile, dialogs.ShowDepositeDialog);
        Button("CloseProfile", profile, () => profile.SetActive(false));

        // Level selection: three pages of three rows, filled by PageManager from the prefabs.
        Sprite[] digits = Enumerable.Range(0, 10).Select(n => Sprite("Digit" + n)).ToArray();
        Sprite starFilled = Sprite("StarFilled"), starEmpty = Sprite("StarEmpty");
        // The (Component) cast picks one Make overload, since a bare null fits both. Prefabs is an
        // inactive root, so GameObject.Find never sees the prefabs under it, though each keeps
        // activeSelf true for its copies.
        Transform prefabs = Make("Prefabs", (Component)null, false).transform;
        // The unlocked-level prefab is a Button with Star1 to Star3 under Stars, all starting on
        // starEmpty, and two digit images under Number, for numbers of up to two digits.
        GameObject unlocked = Make("LevelButton", prefabs);
        unlocked.AddComponent<Button>();
        GameObject stars = Make("Stars", unlocked);
        for (int k = 1; k <= 3; k++)
            Make("Star" + k, stars).AddComponent<Image>().sprite = starEmpty;
        GameObject number = Make("Number", unlocked);
        Make("Digit1", number).AddComponent<Image>();
        Make("Digit2", number).AddComponent<Image>();
        GameObject locked = Make("LockedLevelButton", prefabs);
        locked.AddComponent<Button>();
        locked.AddComponent<Image>().sprite = Sprite("Lock");
        // PageManager sits on the hidden LevelSelection panel and gets both prefabs and the
        // sprites; digits holds Digit0 to Digit9 in order, so index n is the sprite for digit n.
        PageManager pages = levelSelection.AddComponent<PageManager>();
        Set(pages, "levelButton_prefab_unlocked", unlocked);
        Set(pages, "levelButton_prefab_locked", locked);
        Set(pages, "numberSprites", digits);
        Set(pages, "starFilled", starFilled);
        Set(pages, "starEmpty", starEmpty);
        // Each section adds a page with Row1 to Row3 and two labels; for "Mars" that is MarsPage,
        // the Text MarsAvailable set into the field AvailableMars, and MarsCoins set into
        // MarsCoins.
        foreach (string section in new[] { "Moon", "Mars", "SpaceStation" })
        {
            GameObject page = Make(section + "Page", levelSelection);
            for (int r = 1; r <= 3; r++)
                Make("Row" + r, page);
            Set(pages, section + "Page", page);
            Set(pages, "Available" + section, Text(section + "Available", page, ""));
            Set(pages, section + "Coins", Text(section + "Coins", page, ""));
        }
        Button("CloseLevelSelection", levelSelection, () => levelSelection.SetActive(false));

        // Leaderboard: the rows go under Content, which holds LeaderBoard.
        GameObject row = Make("LeaderBoardRow", prefabs);
        row.AddComponent<Image>();
        Text("Rank", row, "");
        Text("Name", row, "");
        Text("Coins", row, "");
        GameObject loading = Make("Loading", leaderBoardPanel, false);
        Text("LoadingText", loading, "Loading...");
        // LeaderBoard sits on Content, which is active itself but inactive in the hierarchy until
        // LeaderBoardButton shows the panel.
        LeaderBoard leaderBoard = Make("Content", leaderBoardPanel).AddComponent<LeaderBoard>();
        Set(leaderBoard, "leaderBoardItemPrefab", row);
        Set(leaderBoard, "defaultColor", new Color(0.2f, 0.2f, 0.4f));
        Set(leaderBoard, "ownerColor", new Color(0.1f, 0.6f, 0.2f));
        Set(leaderBoard, "Loading", loading);
        Button("CloseLeaderBoard", leaderBoardPanel, () => leaderBoardPanel.SetActive(false));

        // Dialogs: the stats and deposit dialogs are set on DialogManager, the others found by name.
        GameObject statsDialog = Make("StatsDialog", canvas, false);
        // UserStats is enabled each time StatsDialog is shown, and its UpdateValues reads
        // APImanager.user, so the dialog needs a signed-in user by then.
        GameObject statsHolder = Make("Stats", statsDialog);
        UserStats userStats = statsHolder.AddComponent<UserStats>();
        Set(userStats, "UserName", Text("UserName", statsHolder, ""));
        Set(userStats, "Coins", Text("Coins", statsHolder, ""));
        // The name-change input and button go to APImanager, not UserStats; the button gets no
        // listener here because Button skips a null action.
        Set(api, "ChangeUserNameInput", Input("NewName", statsHolder));
        Set(api, "ChangeUserNameButton", Button("ChangeName", statsHolder, null));
        Button("CloseStats", statsDialog, dialogs.HideStatsDialog);
        GameObject depositeDialog = Make("DepositeDialog", canvas, false);
        Button("CloseDeposite", depositeDialog, dialogs.HideDepositeDialog);
        Set(dialogs, "StatsDialog", statsDialog);
        Set(dialogs, "DepositeDialog", depositeDialog);

        GameObject emailDialog = Make("EmailDialog", canvas, false);
        Set(api, "emailInput", Input("Email", emailDialog));
        Set(api, "submitEmailButton", Button("SubmitEmail", emailDialog, null));
        GameObject verifyDialog = Make("VerifyDialog", canvas, false);
        Set(api, "otpInput", Input("Code", verifyDialog));
        GameObject invalidOtp = Make("InvalidCode", verifyDialog, false);
        Text("InvalidCodeText", invalidOtp, "Invalid code");
        Set(api, "invalidOtp", invalidOtp);
        Set(api, "submitOtpButton", Button("SubmitCode", verifyDialog, null));
        GameObject logoutDialog = Make("LogOutDialog", canvas, false);
        Button("LogoutYes", logoutDialog, () => { api.Logout(); dialogs.HideComfirmLogoutDialog(); });
        Button("LogoutNo", logoutDialog, dialogs.HideComfirmLogoutDialog);
        GameObject quitDialog = Make("QuitGameDialog", canvas, false);
        Button("QuitYes", quitDialog, api.QuitGame);
        Button("QuitNo", quitDialog, dialogs.HideConfirmeQuitGame);
        LoadingOverLay(canvas);

        Set(ui, "Profile", profile);
        Set(ui, "LevelSelection", levelSelection);
        Set(ui, "StartMenu", startMenu);
    }

    static void Gameplay()
    {
        GameObject apiManager = new GameObject("APIManager");
        apiManager.AddComponent<APImanager>();
        apiManager.AddComponent<DialogManager>();
        Transform canvas = new GameObject("Canvas").transform;

        // The level's play stand-in and the buttons of its end.
        GameObject level = Make("Level", canvas);
        // LevelPlay.EndLevel finds ClearLevelHandler with GetComponent, so both must stay on this
        // one Level object.
        ClearLevelHandler handler = level.AddComponent<ClearLevelHandler>();
        LevelPlay play = level.AddComponent<LevelPlay>();
        Set(play, "Progress", Text("Progress", level, ""));
        Button("Coin", level, play.CollectCoin);
        // EndLevel reads this with int.TryParse, so an empty or non-numeric entry clears the level
        // with 0 stars.
        Set(play, "Stars", Input("Stars", level));
        Button("EndLevel", level, play.EndLevel);
        Button("MenuWin", level, () => handler.GoToMainMenu("win"));
        Button("MenuLose", level, () => handler.GoToMainMenu("lose"));
        Button("Restart", level, handler.RequestRestartGame);
        Button("NextLevel", level, handler.RequestNextLEvel).gameObject.AddComponent<NextLeveButton>();

        // MuteMusic and MuteSFX are built alike and both get all four sprites, so only their names
        // differ; ToggleMute is added as the Button's click listener.
        foreach (string name in new[] { "MuteMusic", "MuteSFX" })
        {
            GameObject mute = Make(name, canvas);
            mute.AddComponent<Image>();
            AudioButton audioButton = mute.AddComponent<AudioButton>();
            mute.AddComponent<Button>().onClick.AddListener(audioButton.ToggleMute);
            foreach (string sprite in new[] { "muteMusicActive", "muteMusicDeactive", "muteSFXActive", "muteSFXDeactive" })
                Set(audioButton, sprite, Sprite(sprite));
        }
        LoadingOverLay(canvas);

        GameObject audio = new GameObject("AudioManager");
        // The first AudioSource becomes musicSource and the second sfxSource; the one effect is
        // named "Coin", the name LevelPlay.CollectCoin passes to PlaySFX.
        AudioManager audioManager = audio.AddComponent<AudioManager>();
        audioManager.musicSource = audio.AddComponent<AudioSource>();
        audioManager.sfxSource = audio.AddComponent<AudioSource>();
        audioManager.musicSounds = new[] { Sound("ThemSong"), Sound("BattleModeSong") };
        audioManager.sfxSounds = new[] { Sound("Coin") };

        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraResize>();
    }

    static void LoadingOverLay(Transform canvas)
    {
        Text("LoadingText", Make("LoadingOverLay", canvas, false), "Loading...");
    }

    /// <summary>
    /// The object is parented before its flag is set. A new GameObject starts active, so true
    /// changes nothing and false hides it and all that is later made under it. With no behaviours
    /// on it yet, SetActive fires no message. A null parent leaves it a root.
    /// </summary>
    static GameObject Make(string name, Component parent, bool active = true)
    {
        GameObject o = new GameObject(name);
        o.transform.SetParent(parent == null ? null : parent.transform);
        o.SetActive(active);
        return o;
    }

    static GameObject Make(string name, GameObject parent, bool active = true)
    {
        return Make(name, parent.transform, active);
    }

    /// <summary>
    /// A null onClick adds no listener, as for the submit buttons, whose clicks are left to
    /// APImanager.
    /// </summary>
    static Button Button(string name, GameObject parent, UnityEngine.Events.UnityAction onClick)
    {
        Button button = Make(name, parent).AddComponent<Button>();
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }

    static Text Text(string name, GameObject parent, string text)
    {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static InputField Input(string name, GameObject parent)
    {
        return Make(name, parent).AddComponent<InputField>();
    }

    // Sprites and clips are blank placeholders: a name and nothing else.
    static Sprite Sprite(string name)
    {
        return new Sprite { name = name };
    }

    static Sounds Sound(string name)
    {
        return new Sounds { name = name, clip = new AudioClip { name = name } };
    }

    // Sets a serialized field, as the inspector does.
    static void Set(object component, string field, object value)
    {
        // GetField finds public or private instance fields, but not private fields declared in a
        // base class. A wrong name gives null and a NullReferenceException; a value of the wrong
        // type throws ArgumentException. For example, "numberSprites" must take the Sprite[]
        // digits.
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
    }
}
