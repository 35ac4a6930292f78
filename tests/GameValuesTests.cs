/*
 * Checks that clearing the same level several times keeps a single entry for it, holding the best
 * stars given rather than the latest.
 */
using Xunit;

public class GameValuesTests
{
    [Fact]
    public void ClearLevelAddsALevelOnceAndKeepsItsBestStars()
    {
        GameValues.state = new SaveData();

        GameValues.ClearLevel(4, 2, 5);
        GameValues.ClearLevel(4, 3, 6);
        // The stars go 2, 3, then 1, so 3 should remain, not the later 1.
        GameValues.ClearLevel(4, 1, 7);

        LevelCleared cleared = Assert.Single(GameValues.state.levelsCleard);
        Assert.Equal(4, cleared.level);
        Assert.Equal(3, cleared.stars);
    }
}
