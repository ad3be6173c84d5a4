/*
 * Plays one Skillz session end to end. A Player booted with skillz hides the shop and leaderboard
 * buttons, and Start launches Skillz and begins a standard match. The test then steps the engine
 * until a final score is reported. The printed log must show LevelEnd before the final score, and
 * the final score before a line ending in "completed". It must also show more match begins than
 * final scores, and no tokens awarded.
 */
using UnityEngine;
using Xunit;

public class SkillzTests
{
    [Fact]
    public void StartLaunchesSkillzAndEachLevelEndReportsTheScoreAndBeginsTheNextMatch()
    {
        using (Player player = new Player(skillz: true))
        {
            string title = player.Screen();
            Assert.DoesNotContain("ShopButton", title);
            Assert.DoesNotContain("LeaderboardButton", title);
            player.Do("click StartButton", "wait 1");
            Assert.True(SkillzWrapperScript.instance.skillzActive);
            Assert.True(player.Printed("[skillz] launch (game 4321, Sandbox)"));
            Assert.True(player.Printed("begins {mode=standard}"));
            Assert.Equal(EGameState.Ingame, GameControllerScript.instance.GetState());
            Assert.DoesNotContain("StartButton", player.Screen());
            player.Do("click TutorialButton");
            // The loop is capped at 3600 engine steps, so a match that never reports a final score
            // makes the asserts fail instead of hanging the test.
            for (int i = 0; i < 3600 && !player.Printed("[skillz] final score"); i++)
            {
                EngineHost.Step();
            }
            player.Do("wait 1");
            Assert.True(player.Printed("[skillz] score 1"));
            int finals = player.printed.FindAll(l => l.StartsWith("[skillz] final score")).Count;
            Assert.True(finals >= 1);
            // More "begins" lines than final scores shows that a new match was started after a
            // score was reported.
            Assert.True(player.printed.FindAll(l => l.Contains("begins {mode=standard}")).Count > finals);
            int end = player.printed.FindIndex(l => l == "GameControllerScript SetState: LevelEnd");
            int final = player.printed.FindIndex(l => l.StartsWith("[skillz] final score"));
            // FindIndex starting at final looks for the completed line only after the final score,
            // which fixes the order LevelEnd, final score, completed.
            Assert.True(end < final && final < player.printed.FindIndex(final, l => l.EndsWith("completed")));
            Assert.Equal(0, SaveDataScript.instance.GetTokens());
            Assert.Empty(EngineHost.exceptions);
        }
    }
}
