/*
 * Checks Google Play Games sign-in, leaderboard, achievements and cloud save, plus the title's
 * rate, sound, share, options and quit controls, all through clicks on a booted Player and its
 * printed log. The cloud tests save a snapshot through PlayGameServices and load it back so
 * SaveDataScript merges it into local data. A later save's printed JSON then shows the merged
 * result.
 */
using System.Text;
using Prime31;
using UnityEngine;
using Xunit;

public class SocialTests
{
    [Fact]
    public void TitleButtonsSignOutAndInRateSoundEscape()
    {
        using (Player player = new Player())
        {
            Assert.True(player.Printed("[playgames] signed in")); // silent sign-in at start
            Assert.Contains("LeaderboardButton", player.Screen());
            // While signed in, GooglePlayButton asks for confirmation. Ticking signs out, hides
            // the leaderboard, and turns off automatic sign-in.
            player.Do("click GooglePlayButton", "wait 1", "click TickButton", "wait 1");
            Assert.True(player.Printed("[playgames] signed out"));
            Assert.DoesNotContain("LeaderboardButton", player.Screen());
            Assert.False(SaveDataScript.instance.AutoSignInGooglePlay());
            // These clicks run without waits: sign in again, then leaderboard, rate and sound. A
            // single SoundButton click turns off both music and effects.
            player.Do("click GooglePlayButton", "click LeaderboardButton", "click RateButton", "click SoundButton");
            Assert.True(SocialControllerScript.instance.authenticated);
            Assert.True(player.Printed("[playgames] show leaderboard CgkIrunner0001EAIQAQ"));
            Assert.True(player.Printed("OpenURL: market://details?id=com.gamestudio.runner"));
            Assert.False(SaveDataScript.instance.MusicEnabled());
            Assert.False(SaveDataScript.instance.SFXEnabled());
            // a second alert over one still fading on keeps the time scale that was before the first
            player.Do("click GooglePlayButton");
            AlertPanelScript.instance.Alert("Google Play", "Could not sign-in to Google Play services, please try again later!", null, () => { });
            player.Do("wait 2", "click CrossButton");
            Assert.Equal(1.0f, Time.timeScale);
            // Escape on the title sets quitRequested on the engine host.
            player.Do("key escape");
            Assert.True(EngineHost.quitRequested);
            Assert.Empty(EngineHost.exceptions);
        }
    }

    [Fact]
    public void NewBestIsSubmittedAndSavedToTheCloud()
    {
        using (Player player = new Player())
        {
            player.PlayToLevelEnd();
            int best = SaveDataScript.instance.GetScore();
            Assert.True(best > 0);
            // A new best is both submitted to the leaderboard and written into the cloud snapshot
            // as JSON with a Score field.
            Assert.True(player.Printed("[playgames] submit score " + best + " to CgkIrunner0001EAIQAQ"));
            Assert.True(player.Printed("Saving snapshot data: {\"Score\":" + best + "}"));
            Assert.Empty(EngineHost.exceptions);
        }
    }

    [Fact]
    public void ShareRateFacebookAndTwitterOpenTheirLinks()
    {
        using (Player player = new Player())
        {
            player.PlayToLevelEnd();
            player.Do("click ShareButton");
            int score = GameSceneScript.instance.Score();
            // The share text embeds the scene's score in metres, and the share is then started as
            // an Android activity.
            Assert.True(player.Printed("putExtra(EXTRA_TEXT, I just ran " + score + "m in Runner! Can you beat me? https://play.google.com/store/apps/details?id=com.gamestudio.runner)"));
            Assert.True(player.Printed("currentActivity.startActivity(android.content.Intent)"));
            player.Do("click LevelEndTitleButton", "wait 3", "click ShopButton", "wait 2", "click ShopFacebookButton", "click ShopTwitterButton");
            Assert.True(player.Printed("OpenURL: https://www.facebook.com/gamestudio"));
            Assert.True(player.Printed("OpenURL: twitter:///user?screen_name=gamestudio"));
            // Before the wait only the app link has been opened. The web link follows only after
            // the 1.1-second wait.
            Assert.False(player.Printed("OpenURL: https://www.twitter.com/gamestudio"));
            player.Do("wait 1.1");
            Assert.True(player.Printed("OpenURL: https://www.twitter.com/gamestudio"));
            Assert.Empty(EngineHost.exceptions);
        }
    }

    [Fact]
    public void OptionsDeletesProgressOnlyAfterConfirming()
    {
        using (Player player = new Player())
        {
            SaveDataScript.instance.SetScore(40);
            // With the options panel open, StartButton is not active, so the click is only logged.
            // Delete is then cancelled with CrossButton, so the score of 40 stays.
            player.Do("click OptionsButton", "wait 2", "click StartButton", "click MoreGamesButton", "click OptionsFacebookButton", "click DeleteButton", "wait 1", "click CrossButton", "wait 1");
            Assert.True(player.Printed("no active button StartButton"));
            Assert.True(player.Printed("OpenURL: market://search?q=pub:"));
            Assert.True(player.Printed("OpenURL: https://www.facebook.com/gamestudio"));
            Assert.Equal(40, SaveDataScript.instance.GetScore());
            player.Do("click DeleteButton", "wait 1", "click TickButton", "wait 2");
            Assert.Equal(0, SaveDataScript.instance.GetScore());
            Assert.Contains("BEST 0", player.Screen());
            // After a confirmed delete the cloud snapshot is saved as an empty JSON object.
            Assert.True(player.Printed("Saving snapshot data: {}"));
            player.Do("click OptionsCloseButton", "wait 2");
            Assert.DoesNotContain("OptionsPanel", player.Screen());
            Assert.Empty(EngineHost.exceptions);
        }
    }

    [Fact]
    public void FailedSignInFromTheButtonAlerts()
    {
        using (Player player = new Player())
        {
            // Signs out first, so the next GooglePlayButton click attempts a sign-in.
            player.Do("click GooglePlayButton", "wait 1", "click TickButton", "wait 1");
            // From here sign-in fails, so the next button click should leave the player
            // unauthenticated and show the alert.
            PlayGameServices.FailSignInForTest(true);
            player.Do("click GooglePlayButton", "wait 1");
            Assert.False(SocialControllerScript.instance.authenticated);
            Assert.Contains("Could not sign-in to Google Play", player.Screen());
        }
    }

    [Fact]
    public void AchievementIsQueuedUntilSignInThenUnlocked()
    {
        using (Player player = new Player())
        {
            SocialControllerScript.instance.GooglePlaySignOut();
            // While signed out, the unlock is refused and the achievement is queued. Signing in
            // again unlocks it and clears the queue.
            SocialControllerScript.instance.SubmitAchievement(SocialControllerScript.EAchievement.EAchievement2);
            Assert.True(player.Printed("unlock achievement CgkIrunner0001EAIQAw: not signed in"));
            Assert.True(SaveDataScript.instance.IsAchievementQueued(SocialControllerScript.EAchievement.EAchievement2));
            player.Do("click GooglePlayButton", "wait 1");
            Assert.True(player.Printed("[playgames] unlock achievement CgkIrunner0001EAIQAw"));
            Assert.False(SaveDataScript.instance.IsAchievementQueued(SocialControllerScript.EAchievement.EAchievement2));
        }
    }

    // the cloud snapshot is loaded through SaveDataScript's own handler (signed in at boot)
    static void LoadCloud(string json)
    {
        // Saving under a name and then loading that same name makes this JSON the loaded data.
        // LongestPlaytime is only the conflict policy passed to saveSnapshot.
        PlayGameServices.saveSnapshot("cloudsyncdata", true, Encoding.UTF8.GetBytes(json), "test", GPGSnapshotConflictPolicy.LongestPlaytime);
        PlayGameServices.loadSnapshot("cloudsyncdata");
    }

    [Theory]
    [InlineData(10, 50, 50)] // cloud higher
    [InlineData(50, 10, 50)] // local higher
    [InlineData(30, 30, 30)] // same
    public void CloudMergeKeepsTheHighestOfLocalAndCloud(int local, int cloud, int merged)
    {
        using (Player player = new Player())
        {
            SaveDataScript.instance.SetScore(local);
            // The score is merged by taking the higher value, so local 10 and cloud 50 give 50.
            // ShopItem1 set to 1 also marks shop item 1 as bought.
            LoadCloud("{\"Score\":" + cloud + ",\"ShopItem1\":1}");
            Assert.Equal(merged, SaveDataScript.instance.GetScore());
            Assert.True(SaveDataScript.instance.GetShopPurchaseItem("1"));
            SaveDataScript.instance.Save();
            // After a 0.1-second wait the printed snapshot holds both the merged score and the
            // shop item.
            player.Do("wait 0.1");
            Assert.True(player.Printed("Saving snapshot data: {\"Score\":" + merged + ",\"ShopItem1\":1}"));
        }
    }

    [Fact]
    public void CloudSnapshotNotNewerThanTheLastMergedIsIgnored()
    {
        using (Player player = new Player())
        {
            LoadCloud("{\"Score\":50}");
            SaveDataScript.instance.SetScore(10);
            // Loading the same snapshot a second time must not bring back its 50 over the local
            // 10.
            PlayGameServices.loadSnapshot("cloudsyncdata"); // the same snapshot again
            Assert.Equal(10, SaveDataScript.instance.GetScore());
            // A last-merged time of 1e15 makes the new snapshot no newer than the last merge, so
            // its 70 is ignored as well.
            PlayerPrefs.SetString("LastSnapShotTime", "1e15"); // a later one was merged already
            LoadCloud("{\"Score\":70}");
            Assert.Equal(10, SaveDataScript.instance.GetScore());
        }
    }
}
