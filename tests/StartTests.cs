/*
 * Checks that a freshly started scene puts its game master in the ON_GAME state and fills the
 * version, gold and both HP labels.
 */
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void SceneStartsARoundWithItsLabels()
    {
        N5GameMaster master = Start().gameMaster;

        Assert.Equal(N5GameMaster.GameState.ON_GAME, master.GetState());
        Assert.Equal("v9.2 (102)", master.textVersion.text);
        Assert.Equal("0", master.textGold.text);
        Assert.Equal("10", master.textPricessHP.text);
        Assert.Equal("10", master.textPricessHPMax.text);
    }
}
