// A run: the track, the runners, tokens, the fall, continue, the level end, music; and the save data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using EObstacle = TrackSectionScript.EObstacle;

public class RunTests
{
    /// <summary>
    /// The player's runner. Its z is the distance along the track that the helpers and asserts use.
    /// </summary>
    static RunnerScript Me { get { return GameSceneScript.instance.playerRunner; } }
    static float Z { get { return Me.transform.position.z; } }
    static TrackGeneratorScript Track { get { return TrackGeneratorScript.instance; } }
    /// <summary>
    /// Sections are laid every 12 m and each covers 6 m either side of its z, so At(12 * i) is the
    /// i-th section. The generator test checks this edge with 12 * 11 + 5.9 and + 6.1.
    /// </summary>
    static TrackSectionScript At(float z) { return Track.GetTrackSectionFromPosition(new Vector3(0, 0, z)); }
    /// <summary>
    /// The AI runners are found through their controller components. The AI test expects two of
    /// them.
    /// </summary>
    static RunnerScript[] AI { get { return UnityEngine.Object.FindObjectsOfType<RunnerAIControllerScript>().Select(a => a.GetComponent<RunnerScript>()).ToArray(); } }
    /// <summary>
    /// Both fall states count as a fall. Hurdles and water jumps give FallHurdle, and limbo bars
    /// give FallBarrier.
    /// </summary>
    static bool Fallen(RunnerScript r) { return r.GetState() == RunnerScript.EState.FallHurdle || r.GetState() == RunnerScript.EState.FallBarrier; }

    // starts a run (hiding the tutorial of the first) on a track laid by hand: obstacles at 12 m * index, no tokens
    static void Start(Player player, params EObstacle?[] obstacles)
    {
        // Start and tutorial are clicked with no wait, so the first eleven sections (z 0 to 120)
        // are laid again before the countdown ends.
        player.Do("click StartButton", "click TutorialButton");
        for (int i = 0; i < 11; i++)
        {
            // A missing or null entry means no obstacle. The type comes from the entry, or Hurdle
            // when there is none. The last argument false lays the section without tokens.
            At(12 * i).Setup(i < obstacles.Length && obstacles[i] != null, obstacles.Length > i && obstacles[i] != null ? obstacles[i].Value : EObstacle.Hurdle, false);
        }
        // 0.6 s covers the countdown, after which the scene must be Normal.
        player.Do("wait 0.6");
        Assert.Equal(GameSceneBaseScript.EState.Normal, GameSceneScript.instance.GetState());
    }

    // plays as a person would: a tap (hold 0.1 s, release) before hurdles and water jumps, a hold through limbo bars
    static void Steer(float seconds, Action each = null)
    {
        // held is -1 while the button is up; otherwise it is the seconds held so far.
        float held = -1;
        for (int frame = 0; frame < seconds * 60; frame++)
        {
            TrackSectionScript s = At(Z);
            // d is how far ahead the current section's obstacle is, or -99 when there is none.
            float d = s != null && s.hasObstacle ? s.transform.position.z - Z : -99;
            // A limbo bar is held from 5.5 m before it to 1 m past it. Otherwise, a press already
            // begun continues until 0.1 s, and a new press starts while running once d minus 0.1 s
            // of travel is under 2.4 m. For example, at 10 m/s a tap starts 3.4 m before the
            // obstacle.
            bool press = s != null && s.hasObstacle && s.obstacleType == EObstacle.Limbo ? d < 5.5f && d > -1
                : held >= 0 ? held < 0.1f : d > 0 && d - Me.GetComponent<Rigidbody>().velocity.z * 0.1f < 2.4f && Me.GetState() == RunnerScript.EState.Running;
            // Each pressed frame adds 1/60 s, and a release resets held to -1 for the next tap.
            held = press ? Math.Max(held, 0) + 1 / 60f : -1;
            Input.SetMouseButton(0, press);
            EngineHost.Step();
            // The steered runner must never fall. The each callback adds checks after every frame.
            Assert.False(Fallen(Me));
            each?.Invoke();
        }
        // Releasing and running one more frame keeps a press from carrying into the caller.
        Input.SetMouseButton(0, false);
        EngineHost.Step();
    }

    // does nothing until the player falls at the next obstacle, then lets the panels open
    static int Fall(Player player)
    {
        // At most 900 frames with no input. The assert fails the test if no fall came in that
        // time.
        for (int i = 0; i < 900 && !Fallen(Me); i++)
        {
            EngineHost.Step();
        }
        Assert.True(Fallen(Me));
        // The 2 s wait lets the continue or level-end panel open before the score is read.
        player.Do("wait 2");
        return GameSceneScript.instance.Score();
    }

    static void EndRun(Player player)
    {
        // Declines the continue, then goes from the level end back to the title, checking the
        // panel at each step.
        player.Do("click EndGameButton", "wait 2");
        Assert.Contains("panels: LevelEndPanel", player.Screen());
        player.Do("click LevelEndTitleButton", "wait 2");
        Assert.Contains("panels: TitlePanel", player.Screen());
    }

    [Fact]
    public void StartGivesTutorialThenCountdownSpeedCameraScoreAndMusic()
    {
        using (Player player = new Player())
        {
            Assert.Equal(EMusic.TitleMusic, MusicControllerScript.instance.currentMusic);
            Assert.False(GameSceneScript.instance.bestMarker.activeSelf);
            // Until the tutorial is dismissed the scene waits in Start, already with in-game music
            // playing.
            player.Do("click StartButton", "wait 2");
            Assert.Contains("TutorialButton", player.Screen());
            Assert.True(player.Printed("[flurry] StartGame {ShopItem="));
            Assert.Equal(GameSceneBaseScript.EState.Start, GameSceneScript.instance.GetState()); // waits for the tutorial
            Assert.Equal(EMusic.IngameMusic, MusicControllerScript.instance.currentMusic);
            Assert.True(MusicControllerScript.instance.IsMusicPlaying());
            player.Do("click TutorialButton", "wait 0.3");
            // 0.3 s into the countdown the scene is still Start; 0.3 s later the runner is
            // Running.
            Assert.Equal(GameSceneBaseScript.EState.Start, GameSceneScript.instance.GetState()); // the countdown
            player.Do("wait 0.3");
            Assert.Equal(RunnerScript.EState.Running, Me.GetState());
            player.Do("wait 2");
            Assert.InRange(Me.GetComponent<Rigidbody>().velocity.z, GameScene.MinSpeed, GameScene.MaxSpeed);
            // 2 s of running gives a score of 10 to 20, and the score label shows the same value.
            Assert.InRange(GameSceneScript.instance.Score(), 10, 20);
            Assert.Contains("label ScoreLabel: " + GameSceneScript.instance.Score(), player.Screen());
            Assert.DoesNotContain("TutorialButton", player.Screen());
            Assert.InRange(GameSceneScript.instance.gameCamera.transform.position.z - Z, -1, 3); // follows the player
            Assert.Empty(EngineHost.exceptions);
        }
    }

    [Fact]
    public void TappingJumpsHurdlesAndWaterAndHoldingSlidesUnderLimboBars()
    {
        using (Player player = new Player())
        {
            // Sections 2 to 7 hold a hurdle, water jump, limbo, hurdle, limbo and water jump (z 24
            // to 84). Steering for 12 s must reach past 88 m with no fall, with both a jump and a
            // slide among the states seen.
            Start(player, null, null, EObstacle.Hurdle, EObstacle.WaterJump, EObstacle.Limbo, EObstacle.Hurdle, EObstacle.Limbo, EObstacle.WaterJump);
            HashSet<RunnerScript.EState> states = new HashSet<RunnerScript.EState>();
            Steer(12, () => states.Add(Me.GetState()));
            Assert.True(Z > 88);
            Assert.Subset(states, new HashSet<RunnerScript.EState> { RunnerScript.EState.Jump, RunnerScript.EState.Slide });
            Assert.Empty(EngineHost.exceptions);
        }
    }

    [Fact]
    public void AIRunnersClearEveryObstacle()
    {
        using (Player player = new Player())
        {
            // Obstacles sit at z 24 to 96. The AI runners are checked every frame, must never
            // fall, and must each both jump and slide.
            Start(player, null, null, EObstacle.Limbo, EObstacle.Hurdle, EObstacle.WaterJump, EObstacle.Hurdle, EObstacle.Limbo, EObstacle.WaterJump, EObstacle.Limbo);
            Dictionary<RunnerScript, HashSet<RunnerScript.EState>> seen = AI.ToDictionary(r => r, r => new HashSet<RunnerScript.EState>());
            Steer(12, () =>
            {
                foreach (RunnerScript ai in seen.Keys)
                {
                    Assert.False(Fallen(ai));
                    seen[ai].Add(ai.GetState());
                }
            });
            Assert.Equal(2, seen.Count);
            foreach (RunnerScript ai in seen.Keys)
            {
                // Each AI ends at 86 m or more and no more than 3 m ahead of the player.
                Assert.InRange(ai.transform.position.z, 86, Z + 3);
                Assert.Contains(RunnerScript.EState.Jump, seen[ai]);
                Assert.Contains(RunnerScript.EState.Slide, seen[ai]);
            }
        }
    }

    [Fact]
    public void TheTrackIsEndlessWithAllObstaclesAndGetsHarder()
    {
        using (Player player = new Player())
        {
            player.Do("click StartButton", "click TutorialButton", "wait 0.6");
            // 28 s of steering on a generated track must pass 200 m and raise the difficulty above
            // 0.4.
            Steer(28);
            Assert.True(Z > 200);
            Assert.True(GameSceneScript.instance.Difficulty() > 0.4f);
            // sections left behind were laid again ahead
            float[] zs = Track.GetComponentsInChildren<TrackSectionScript>().Select(s => s.transform.position.z).ToArray();
            // No section may be more than three lengths behind the runner, some must be more than
            // eight ahead, and there must be a section under the runner.
            Assert.True(zs.Min() > Z - 3 * Track.sectionLength);
            Assert.True(zs.Max() > Z + 8 * Track.sectionLength);
            Assert.NotNull(At(Z));
            Assert.Empty(EngineHost.exceptions);
        }
    }

    [Fact]
    public void GeneratorKeepsTheStartClearRaisesObstaclesWithDifficultyAndResetsTokens()
    {
        using (Player player = new Player())
        {
            Track.minObstacleChance = 0;
            Track.maxObstacleChance = 1;
            // With tokens certain, one token is collected and a hurdle is moved. The Resets that
            // follow must undo both.
            Track.tokenChance = 1;
            TrackSectionScript[] sections = Track.GetComponentsInChildren<TrackSectionScript>();
            sections[5].tokens[0].Collected();
            sections[4].hurdle.transform.localPosition = new Vector3(0, -2, 0);
            // With a minimum obstacle chance of 1, sections from clearSectionsAtStart onward get
            // an obstacle and the ones before it stay empty.
            Track.minObstacleChance = 1;
            Track.Reset();
            Assert.All(sections, s => Assert.Equal(s.transform.position.z >= 12 * Track.clearSectionsAtStart, s.hasObstacle));
            // With the minimum back to 0, the Reset lays no obstacles, re-enables every token and
            // puts the moved hurdle back at zero.
            Track.minObstacleChance = 0;
            Track.Reset(); // difficulty 0
            Assert.All(sections, s => Assert.False(s.hasObstacle));
            Assert.All(sections, s => Assert.All(s.tokens, t => Assert.True(t.gameObject.activeSelf)));
            Assert.Equal(Vector3.zero, sections[4].hurdle.transform.localPosition);
            // The reset track starts at z 0 and holds twelve sections. 132 + 5.9 still lands on
            // the last one, and 132 + 6.1 is past the end.
            Assert.Equal(0, At(0).transform.position.z);
            Assert.Equal(12 * 11, At(12 * 11 + 5.9f).transform.position.z);
            Assert.Null(At(12 * 11 + 6.1f));

            // A score of 500 set by reflection, with the runner moved to 96 m. The next frame
            // relays the passed sections, and sections 12 to 17 must all get an obstacle, with
            // only the matching obstacle object active.
            typeof(GameSceneScript).GetField("score", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(GameSceneScript.instance, 500);
            GameSceneScript.instance.playerRunner.transform.position = new Vector3(0, 0, 12 * 8);
            EngineHost.Step(); // the sections passed are laid again ahead, at full difficulty
            for (int i = 12; i < 18; i++)
            {
                TrackSectionScript s = At(12 * i);
                Assert.True(s.hasObstacle);
                Assert.Equal(s.hasObstacle && s.obstacleType == EObstacle.Hurdle, s.hurdle.gameObject.activeSelf);
                Assert.Equal(s.hasObstacle && s.obstacleType == EObstacle.WaterJump, s.waterJump.gameObject.activeSelf);
                Assert.Equal(s.hasObstacle && s.obstacleType == EObstacle.Limbo, s.limbo.gameObject.activeSelf);
            }
        }
    }

    [Fact]
    public void QuickReleaseJumpsLongHoldRunsAndSlidingIgnoresLimboBars()
    {
        using (Player player = new Player())
        {
            // A single limbo bar at 36 m.
            Start(player, null, null, null, EObstacle.Limbo);
            Collider me = Me.GetComponent<Collider>(), bar = At(36).limbo.GetComponent<Collider>();
            // A press starts a slide and turns off collision with the bar. Releasing after 0.1 s
            // makes a jump with upward speed and turns the collision back on.
            player.Do("hold");
            Assert.Equal(RunnerScript.EState.Slide, Me.GetState());
            Assert.True(Physics.GetIgnoreCollision(me, bar));
            player.Do("wait 0.1", "release");
            Assert.Equal(RunnerScript.EState.Jump, Me.GetState());
            Assert.True(Me.GetComponent<Rigidbody>().velocity.y > 0);
            Assert.False(Physics.GetIgnoreCollision(me, bar));
            // After landing the runner runs again. A 0.6 s hold followed by a release ends in
            // Running, not in a jump.
            player.Do("wait 1");
            Assert.Equal(RunnerScript.EState.Running, Me.GetState());
            player.Do("hold", "wait 0.6", "release");
            Assert.Equal(RunnerScript.EState.Running, Me.GetState());
            // Holding until 38 m keeps the runner sliding under the bar at 36 m. Releasing and
            // waiting 1 s returns it to running.
            player.Do("hold");
            while (Z < 38)
            {
                EngineHost.Step();
            }
            Assert.Equal(RunnerScript.EState.Slide, Me.GetState()); // under the bar
            player.Do("release", "wait 1");
            Assert.Equal(RunnerScript.EState.Running, Me.GetState());
            Assert.Empty(EngineHost.exceptions);
        }
    }

    [Theory]
    [InlineData(EObstacle.Hurdle, RunnerScript.EState.FallHurdle)]
    [InlineData(EObstacle.WaterJump, RunnerScript.EState.FallHurdle)]
    [InlineData(EObstacle.Limbo, RunnerScript.EState.FallBarrier)]
    public void DoingNothingFallsInSlowMotion(EObstacle obstacle, RunnerScript.EState fall)
    {
        using (Player player = new Player())
        {
            // One obstacle at 24 m. With no input the runner falls between 22 and 26 m, and the
            // water impact shows only for the water jump. The scene ends and time slows to 0.1.
            Start(player, null, null, obstacle);
            Fall(player);
            Assert.Equal(fall, Me.GetState());
            Assert.InRange(Z, 22, 26);
            Assert.Equal(obstacle == EObstacle.WaterJump, Me.waterImpact.activeSelf);
            Assert.Equal(GameSceneBaseScript.EState.End, GameSceneScript.instance.GetState());
            Assert.Equal(0.1f, Time.timeScale);
        }
    }

    [Fact]
    public void TokensOnTheTrackAreCountedTimesTheMultiplier()
    {
        Environment.SetEnvironmentVariable("GAMESTUDIO_SERVER", Player.ServerFolder());
        try
        {
            // Ten saved tokens and the repo server, whose config sets a multiplier of 2. The loop
            // allows up to 200 waits of 0.1 s for the download.
            using (Player player = Player.WithTokens(10))
            {
                for (int i = 0; i < 200 && !player.Printed("[flurry] ConfigDownloadSuccess"); i++)
                {
                    player.Do("wait 0.1");
                }
                Assert.Equal(2, DramemexConfigControllerScript.instance.TokenMultiplier());
                player.Do("click CancelAdButton", "wait 1"); // the startup promo that the config brings
                Start(player);
                // Section 1 gets tokens and no obstacle. Picking them up counts 3 tokens times 2,
                // so the total goes from 10 to 16 with a BONUS notice.
                At(12).Setup(false, EObstacle.Hurdle, true);
                player.Do("wait 1.6");
                Assert.Contains("label TokenChangeInfoLabel: BONUS", player.Screen());
                player.Do("wait 1");
                Assert.Equal(16, SaveDataScript.instance.GetTokens());
                Assert.All(At(12).tokens, t => Assert.False(t.gameObject.activeSelf));
                Assert.Contains("label TokenLabel: 16", player.Screen());
                // the level end shows the new total at once, and its "+6 NEW" slides off
                At(Z + 20).Setup(true, EObstacle.Hurdle, false);
                for (int i = 0; i < 900 && GameControllerScript.instance.GetState() != EGameState.LevelEnd; i++)
                {
                    EngineHost.Step();
                }
                Assert.Contains("label TokenLabel: 16", player.Screen());
                Assert.Contains("label TokenChangeLabel: +6", player.Screen());
                // The change label is gone 3 s later.
                player.Do("wait 3");
                Assert.DoesNotContain("TokenChangeLabel", player.Screen());
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAMESTUDIO_SERVER", null);
        }
    }

    [Fact]
    public void AFallEndsTheRunWithARecordSavedAndSubmittedThenTheTitleShowsIt()
    {
        using (Player player = new Player())
        {
            // The first fall opens the continue panel. Declining it leads to the level end and
            // then the title.
            Start(player, null, null, null, EObstacle.Hurdle);
            int score = Fall(player);
            Assert.Contains("panels: ContinuePanel", player.Screen());
            EndRun(player);
            // The score is logged and submitted, saved as the best, and shown on the title. The
            // best marker is placed at z equal to the score, and the music, time scale and runner
            // position are back to their title values.
            Assert.True(player.Printed("[flurry] Score {Value=" + score + "}"));
            Assert.True(player.Printed("[playgames] submit score " + score));
            Assert.Equal(score, SaveDataScript.instance.GetScore());
            Assert.Contains("BEST " + score, player.Screen());
            Assert.Equal(EMusic.TitleMusic, MusicControllerScript.instance.currentMusic);
            Assert.Equal(1.0f, Time.timeScale);
            Assert.True(GameSceneScript.instance.bestMarker.activeSelf);
            Assert.Equal(score, GameSceneScript.instance.bestMarker.transform.position.z);
            Assert.Equal(0, Z);
            Assert.Empty(EngineHost.exceptions);
        }
    }

    [Fact]
    public void OneContinuePerRunForTokensOrVideoThenTheSecondFallEnds()
    {
        using (Player player = new Player())
        {
            // 25 tokens cover the continue price of 20, leaving 5. The hurdle is at 36 m and the
            // limbo bar at 48 m.
            SaveDataScript.instance.SetTokens(25);
            Start(player, null, null, null, EObstacle.Hurdle, EObstacle.Limbo);
            int first = Fall(player);
            string screen = player.Screen();
            Assert.Contains("panels: ContinuePanel", screen);
            Assert.Contains("ContinueVideoButton", screen);
            Assert.Contains("label TokenPriceLabel: 20", screen);
            player.Do("click ContinueTokenButton", "wait 0.6");
            Assert.Equal(5, SaveDataScript.instance.GetTokens());
            Assert.Equal(RunnerScript.EState.Running, Me.GetState());
            player.Do("wait 1");
            // After the continue the runner keeps going past the hurdle. The second fall, at the
            // limbo bar, goes straight to the level end with a new record.
            Assert.True(Z > 38); // past the hurdle it fell at, still running
            Assert.Equal(RunnerScript.EState.Running, Me.GetState());
            int second = Fall(player); // at the limbo bar
            Assert.True(second > first);
            screen = player.Screen();
            Assert.Contains("panels: LevelEndPanel", screen);
            Assert.Contains("label ScoreLabel: " + second, screen);
            Assert.Contains("NEW RECORD", screen);
            Assert.Equal(second, SaveDataScript.instance.GetScore());
            Assert.Empty(EngineHost.exceptions);
        }
    }

    [Fact]
    public void EveryFewPlaysTheLevelEndOffersTokensForAVideoAndTheTitleAnInterstitial()
    {
        using (Player player = new Player())
        {
            // Four plays, each falling at a hurdle at 12 m. Only the third level end offers the
            // video, which raises the tokens from zero to rewardForVideoAd. The interstitial shows
            // only after the fourth return to the title.
            for (int play = 1; play <= 4; play++)
            {
                Start(player, null, EObstacle.Hurdle);
                Fall(player);
                player.Do("click EndGameButton", "wait 2");
                Assert.Equal(play == 3, player.Screen().Contains("VideoButton,"));
                if (play == 3)
                {
                    player.Do("click VideoButton", "wait 3");
                    Assert.True(player.Printed("[flurry] RewardVideoAd {Type=Tokens}"));
                    Assert.Equal(AdControllerScript.instance.rewardForVideoAd, SaveDataScript.instance.GetTokens());
                    player.Do("click ShareButton");
                    Assert.True(player.Printed("EXTRA_TEXT"));
                }
                Assert.False(player.Printed("[ads] show interstitial"));
                player.Do("click LevelEndTitleButton", "wait 2");
            }
            Assert.True(player.Printed("[ads] show interstitial"));
            Assert.Empty(EngineHost.exceptions);
        }
    }

    [Fact]
    public void BestAndTokensAreSavedAndShownAfterARestartAndTheRunIsLogged()
    {
        using (Player player = new Player())
        {
            Start(player, null, null, EObstacle.Hurdle);
            // Section 1 gets tokens and no obstacle, and the runner takes them before falling at
            // 24 m. After the reboot the best score and the 3 tokens are kept.
            At(12).Setup(false, EObstacle.Hurdle, true);
            int score = Fall(player);
            EndRun(player);
            Assert.True(player.Printed("[flurry] StartGame {ShopItem="));
            Assert.True(player.Printed("[flurry] Score {Value=" + score + "}"));
            player.Boot();
            string screen = player.Screen();
            Assert.Contains("BEST " + score, screen);
            Assert.Contains("label TokenLabel: 3", screen);
            Assert.Equal(3, SaveDataScript.instance.GetTokens());
            Assert.Empty(EngineHost.exceptions);
        }
    }
}
