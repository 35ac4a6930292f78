/*
 * Plays the game end to end through Game's helpers, which sign in against the local server, type
 * input lines into the player and return the text screen. Each test starts from a fresh player and
 * then checks the screen and the static GameValues, AudioManager and APImanager state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameplayTests
{
    [Fact]
    public void AnUnlockedLevelButtonStartsTheLevel()
    {
        // Play signs in through the dialogs, then clicks the first LevelButton(Clone), which is
        // level 1.
        string screen = Game.Play(1);

        Assert.StartsWith("==== Gameplay", screen);
        Assert.Equal(1, GameValues.currLevel);
        Assert.Equal(1, GameValues.gameData.level);
        // A non-null id shows the game was created on the server when the level started.
        Assert.NotNull(GameValues.gameData.id);
    }

    [Fact]
    public void AClearedLevelIsUploadedAndRecorded()
    {
        Game.Play(1);

        Game.Do("click Coin", "click Coin", "type Stars 2", "click EndLevel");

        LevelCleared cleared = Assert.Single(GameValues.state.levelsCleard);
        Assert.Equal((1, 2, 2), (cleared.level, cleared.stars, cleared.coinsColected));
        // Restarting with the saved session kept means the balance, coins and stars asserted below
        // must come back from storage or the server, not from memory.
        Game.Start(keepPrefs: true);
        Assert.Equal(2, APImanager.user.coinsBalance);
        Assert.Equal(2, GameValues.state.coinsColected.FindAll(c => c.section == "moon").Count);
        Assert.Equal(2, Assert.Single(GameValues.state.levelsCleard).stars);
    }

    [Fact]
    public void ARefusedLevelUploadLeavesTheStateAsItWas()
    {
        Game.Play(1);
        // A game id the server does not know makes the upload at EndLevel fail.
        GameValues.gameData = new GameData("unknown", 0, 1);

        Game.Do("type Stars 3", "click EndLevel");

        Assert.Empty(GameValues.state.levelsCleard);
    }

    [Fact]
    public void BackToTheMainMenuAfterAWinOrALoss()
    {
        Game.Play(1);
        Game.Do("click Coin", "type Stars 3", "click EndLevel");

        Assert.StartsWith("==== MainMenu", Game.Do("click MenuWin"));
        Assert.Empty(GameValues.coinsColectedInLevel);
        // The balance of 1 comes from the single coin of the win; the lost round below picks up a
        // coin but must leave it at 1.
        Assert.Equal(1, APImanager.user.coinsBalance);

        Game.Do("click PlayButton", "click LevelButton(Clone) 2", "click Coin");
        Assert.StartsWith("==== MainMenu", Game.Do("click MenuLose"));
        Assert.Empty(GameValues.coinsColectedInLevel);
        Assert.Equal(1, APImanager.user.coinsBalance);
    }

    [Fact]
    public void RestartEndsTheGameAndLoadsTheSameLevel()
    {
        Game.Play(1);
        string id = GameValues.gameData.id;
        Game.Do("click Coin");

        Assert.StartsWith("==== Gameplay", Game.Do("click Restart"));

        Assert.Equal(1, GameValues.currLevel);
        // Restart ends the old game, so the level gets a new game id.
        Assert.NotEqual(id, GameValues.gameData.id);
        Assert.Empty(GameValues.coinsColectedInLevel);
    }

    [Fact]
    public void NextLevelUploadsTheStateAndLoadsTheNextLevel()
    {
        Game.Play(1);
        Game.Do("click Coin", "type Stars 1");
        Assert.Contains("NextLevel (enabled)", Game.Do("click EndLevel"));

        string screen = Game.Do("click NextLevel");

        // The new level shows zero coins because the coins from level 1 were cleared.
        Assert.Contains("Progress \"Level 2, coins 0\"", screen);
        Assert.Equal(2, GameValues.gameData.level);
        Assert.Empty(GameValues.coinsColectedInLevel);
    }

    [Fact]
    public void NextLevelIsDisabledOnTheLastLevel()
    {
        Game.SignIn();
        // Marking levels 1 to 35 as cleared unlocks the 36th button, and this test treats 36 as
        // the last level.
        for (int level = 1; level <= 35; level++)
            GameValues.state.levelsCleard.Add(new LevelCleared(level, 1, 0));

        string screen = Game.Do("click PlayButton", "click LevelButton(Clone) 36");

        Assert.Equal(36, GameValues.currLevel);
        Assert.Contains("NextLevel (disabled)", screen);
    }

    [Fact]
    public void TheThemeSongPlaysAndEffectsPlayAndMuteFlagsApplyEveryFrame()
    {
        Game.Play(1);
        AudioManager audio = AudioManager.instance;
        Assert.Equal("ThemSong", audio.musicSource.clip.name);
        Assert.True(audio.musicSource.isPlaying);

        Game.Do("click Coin");
        Assert.Equal("Coin", audio.sfxSource.clip.name);
        Assert.True(audio.sfxSource.isPlaying);

        audio.StopMusic();
        // After music is stopped and effects are muted, one more frame must leave the music
        // stopped but unmuted and mute the effects source.
        GameValues.isSFXmuted = true;
        Game.Do("click Coin");
        Assert.False(audio.musicSource.isPlaying);
        Assert.False(audio.musicSource.mute);
        Assert.True(audio.sfxSource.mute);
    }

    [Fact]
    public void OneAudioManagerIsKeptAcrossGameplayLoadsAndRemovedInTheMainMenu()
    {
        Game.Play(1);
        AudioManager audio = AudioManager.instance;

        string screen = Game.Do("click Restart");
        Assert.Same(audio, AudioManager.instance);
        // Only one AudioManager line on the screen means the object kept across the reload was not
        // duplicated.
        Assert.Single(screen.Split('\n'), line => line.StartsWith("AudioManager"));

        Game.Do("click MenuLose");
        // The check uses == because Unity's == counts a destroyed object as null.
        Assert.True(AudioManager.instance == null);

        Game.Do("click PlayButton", "click LevelButton(Clone)");
        Assert.False(AudioManager.instance == null);
        Assert.NotSame(audio, AudioManager.instance);
    }

    [Fact]
    public void BattleModePlaysTheBattleSong()
    {
        Game.SignIn();
        GameValues.GameMode = "battle";

        Game.Do("click PlayButton", "click LevelButton(Clone)");

        Assert.Equal("BattleModeSong", AudioManager.instance.musicSource.clip.name);
    }

    [Fact]
    public void MuteButtonsTurnTheirFlagAndIconOver()
    {
        Game.Play(1);

        string screen = Game.Do("click MuteMusic");
        Assert.True(GameValues.isMusicMuted);
        Assert.Contains("MuteMusic [muteMusicActive]", screen);
        Assert.Contains("MuteSFX [muteSFXDeactive]", screen);
        Assert.True(AudioManager.instance.musicSource.mute);

        screen = Game.Do("click MuteSFX", "click MuteMusic");
        Assert.False(GameValues.isMusicMuted);
        Assert.True(GameValues.isSFXmuted);
        Assert.Contains("MuteMusic [muteMusicDeactive]", screen);
        Assert.Contains("MuteSFX [muteSFXActive]", screen);
    }

    [Theory]
    [InlineData("2560", "1080", 0.125f, 0f, 0.75f, 1f)]
    [InlineData("1080", "1920", 0f, 0.341797f, 1f, 0.316406f)]
    public void TheViewportKeeps16By9ForAnyScreen(string width, string height, float x, float y, float w, float h)
    {
        Game.Play(1, "-screen-width", width, "-screen-height", height);

        Rect rect = Camera.main.rect;
        Assert.Equal(new[] { x, y, w, h }, new[] { rect.x, rect.y, rect.width, rect.height }, (a, b) => Math.Abs(a - b) < 0.0001f);
        // Screen size is a static global, so the test restores 1920 by 1080 to keep later tests
        // from inheriting the odd size.
        Game.Start(false, "-screen-width", "1920", "-screen-height", "1080");
    }
}
