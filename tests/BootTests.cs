/*
 * Boots a fresh player through the Loading and Title states, then checks that the title screen
 * shows its panel, a best score of 0, the start button and 0 tokens, with no engine exceptions.
 */
using Xunit;

public class BootTests
{
    [Fact]
    public void BootsThroughTheBuildScenesToTheTitle()
    {
        using (Player player = new Player())
        {
            Assert.True(player.Printed("GameControllerScript SetState: Loading"));
            Assert.True(player.Printed("GameControllerScript SetState: Title"));
            string screen = player.Screen();
            Assert.Contains("panels: TitlePanel", screen);
            Assert.Contains("BEST 0", screen);
            Assert.Contains("StartButton", screen);
            Assert.Contains("label TokenLabel: 0", screen);
            Assert.Empty(UnityEngine.EngineHost.exceptions);
        }
    }
}
