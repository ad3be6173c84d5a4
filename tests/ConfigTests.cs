// The remote config from the studio server (host/server/), the more-games panel, the startup promo and partner score posting.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class ConfigTests
{
    // a temp copy of the server whose app config is edited (the products' "runner" entry)
    static string Server(Action<JsonNode> edit)
    {
        // Only the appconfigdebug subtree is copied, into a unique temp root, so edits never touch
        // the repo folder. The runner-server- prefix is what With checks before deleting the root.
        string root = Path.Combine(Path.GetTempPath(), "runner-server-" + Guid.NewGuid().ToString("N")), dir = Path.Combine(root, "appconfigdebug");
        foreach (string file in Directory.GetFiles(Path.Combine(Player.ServerFolder(), "appconfigdebug"), "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(dir, Path.GetRelativePath(Path.Combine(Player.ServerFolder(), "appconfigdebug"), file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        // Only ios-appconfig.json is rewritten. The callback receives the products.runner node,
        // changes keys in place, and then the whole document is serialised back.
        JsonNode config = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "ios-appconfig.json")));
        edit(config["products"]["runner"]);
        File.WriteAllText(Path.Combine(dir, "ios-appconfig.json"), config.ToJsonString());
        return root;
    }

    static void With(string server, Action<Player> test)
    {
        // The server location travels through a process-wide environment variable. A null value
        // gives a failed config download. The finally block clears the variable so it cannot carry
        // into the next test.
        Environment.SetEnvironmentVariable("GAMESTUDIO_SERVER", server);
        try
        {
            using (Player player = new Player(boot: false))
            {
                test(player);
                // The empty-exception check runs while the player is still alive, after each test
                // body.
                Assert.Empty(EngineHost.exceptions);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAMESTUDIO_SERVER", null);
            // Only temp copies made by Server are deleted. The repo's own server folder, or a null
            // server, is left in place.
            if (server != null && server.Contains("runner-server-")) Directory.Delete(server, true);
        }
    }

    // runs frames until done (downloads and posts finish on other threads)
    static bool WaitFor(Func<bool> done, float seconds = 20)
    {
        // Advances 0.1 s of game time per round and sleeps 5 ms of real time so work on other
        // threads can progress. The default 20 s allows at most 200 rounds, and the last result of
        // done is returned whether or not it came true.
        for (float t = 0; t < seconds && !done(); t += 0.1f)
        {
            Game.Wait(0.1f);
            Thread.Sleep(5);
        }
        return done();
    }

    static DramemexConfigControllerScript Config { get { return DramemexConfigControllerScript.instance; } }

    // a partner server on 127.0.0.1 that answers 200 and keeps the last POST body
    class Partner
    {
        public string body;
        public readonly int port;
        TcpListener tcp;

        public Partner(int port = 0, bool listen = true)
        {
            // Port 0 makes the system pick a free loopback port, which is then read back from the
            // bound endpoint.
            tcp = new TcpListener(IPAddress.Loopback, port);
            tcp.Start();
            this.port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            // With listen false the port is released at once, which gives a URL that refuses
            // connections. The retry test later opens a listening partner on that same port.
            if (!listen)
            {
                tcp.Stop();
                return;
            }
            // Serves a single connection on a background task. It reads header lines up to the
            // blank line, reads Content-Length characters of body, replies 200 with no body, and
            // stops listening.
            Task.Run(() =>
            {
                using (TcpClient client = tcp.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                using (StreamReader reader = new StreamReader(stream))
                {
                    string line;
                    int length = 0;
                    while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                    {
                        // Substring(15) skips the 15 characters of "Content-Length:". A request
                        // without that header leaves the length at 0 and the body empty.
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line.Substring(15).Trim());
                    }
                    char[] chars = new char[length];
                    for (int read = 0; read < length;) read += reader.Read(chars, read, length - read);
                    byte[] ok = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                    stream.Write(ok, 0, ok.Length);
                    // body is set only after the reply is written and stays null until a request
                    // arrives, so tests poll it for non-null.
                    body = new string(chars);
                }
                tcp.Stop();
            });
        }

        public string Url { get { return "http://127.0.0.1:" + port + "/postbacks"; } }
    }

    [Fact]
    public void DownloadsTheConfigAndItsImagesAndARestartAppliesTheCachedFlags()
    {
        With(Player.ServerFolder(), player =>
        {
            // A stale banner is placed in the cache before the first boot. After the download it
            // must be gone, with the configured banners in its place.
            string cache = Path.Combine(player.folder, "cache");
            Directory.CreateDirectory(Path.Combine(cache, "banners"));
            File.WriteAllText(Path.Combine(cache, "banners", "old.png"), "stale");
            player.Boot();
            // The test waits for the last startup image because the downloads finish off the main
            // thread.
            Assert.True(WaitFor(() => File.Exists(Path.Combine(cache, "startupads", "skyhopper.png"))));
            foreach (string e in new[] { "ConfigDownloadSuccess", "ConfigLoadSuccess", "ConfigFileParsed" }) Assert.True(player.Printed("[flurry] " + e));
            Assert.True(File.Exists(Path.Combine(cache, "banners", "skyhopper.png")) && File.Exists(Path.Combine(cache, "banners", "cliffdiver.png")));
            Assert.False(File.Exists(Path.Combine(cache, "banners", "old.png")));
            // The downloaded config gives a multiplier of 2, against a default of 1 when no config
            // is present.
            Assert.Equal(2, Config.TokenMultiplier());

            // Clearing the server and booting again over the same data folder shows that the
            // cached config is parsed with no download at all. The multiplier and the partner URL
            // are kept.
            Environment.SetEnvironmentVariable("GAMESTUDIO_SERVER", null);
            player.printed.Clear();
            player.Boot();
            Assert.True(player.Printed("[flurry] ConfigFileParsed"));
            Assert.False(player.Printed("ConfigDownload"));
            Assert.Equal(2, Config.TokenMultiplier());
            Assert.Equal("http://127.0.0.1:8765/postbacks", Config.InfluenceURL());
        });
    }

    [Fact]
    public void DramemexButtonListsTheOtherProductsAndOpensTheChosenOne()
    {
        With(Player.ServerFolder(), player =>
        {
            player.Boot();
            // The startup promo brought by the config is cancelled before the games button is
            // clicked.
            WaitFor(() => Config.AdReadyToDisplay());
            player.Do("wait 1", "click CancelAdButton", "wait 1", "click DramemexButton", "wait 2");
            string screen = player.Screen();
            Assert.Contains("panels: GamesPanel", screen);
            Assert.Contains("label GameInfoLabel: New cliffs!", screen);
            GameItemScript[] items = UnityEngine.Object.FindObjectsOfType<GameItemScript>();
            Assert.Equal(2, items.Length);
            // Two product items, each with a downloaded image 32 pixels wide. The second item
            // opens its store page, and the back button returns to the title.
            Assert.All(items, item => Assert.Equal(32, item.itemSprite.mainTexture.width));
            player.Do("click GameItem(Clone)#2");
            Assert.True(player.Printed("OpenURL: https://play.google.com/store/apps/details?id=com.gamestudio.cliffdiver"));
            player.Do("click GamesBackButton", "wait 2");
            Assert.Contains("panels: TitlePanel", player.Screen());
        });
    }

    [Fact]
    public void TitleShowsThePromoViewOpensItAndTheNextStartRotates()
    {
        With(Player.ServerFolder(), player =>
        {
            string ads = Path.Combine(player.folder, "cache", "startupads");
            Directory.CreateDirectory(ads);
            // Both startup images are put in the cache before boot, so the promo can show on the
            // first start without waiting on the download.
            foreach (string name in new[] { "skyhopper.png", "cliffdiver.png" }) File.Copy(Path.Combine(Player.ServerFolder(), "appconfigdebug", "startupads", name), Path.Combine(ads, name));
            player.Boot();
            Assert.Contains("label StartupText: Try Sky Hopper!", player.Screen());
            player.Do("click ViewAdButton", "click CancelAdButton", "wait 1");
            Assert.True(player.Printed("OpenURL: https://play.google.com/store/apps/details?id=com.gamestudio.skyhopper"));
            Assert.DoesNotContain("AdPanel", player.Screen());
            // Saving the prefs before the reboot keeps which promo was shown, so the next start
            // shows the other one.
            PlayerPrefs.Save(); // as quitting does
            player.Boot();
            Assert.Contains("label StartupText: Dive with Cliff Diver!", player.Screen());
        });
    }

    [Fact]
    public void ARunsScoreIsPostedToThePartner()
    {
        // The partner is listening before the config is written, so its assigned port can go into
        // the edited influenceurl.
        Partner partner = new Partner();
        With(Server(runner => runner["influenceurl"] = partner.Url), player =>
        {
            player.Boot();
            WaitFor(() => Config.AdReadyToDisplay());
            player.Do("wait 1", "click CancelAdButton", "wait 1", "click StartButton", "wait 2", "click TutorialButton");
            // Up to 90 s of game time for the unsteered run to leave Ingame. The score post then
            // arrives on another thread.
            Assert.True(WaitFor(() => GameControllerScript.instance.GetState() != EGameState.Ingame, 90));
            Assert.True(WaitFor(() => partner.body != null));
            int score = GameSceneScript.instance.Score();
            // The posted form body carries this run's score. Only the prefix up to completed= is
            // compared.
            Assert.StartsWith("network_id=101&offer_id=202&google_aid=00000000-0000-0000-0000-000000000001&score=" + score + "&completed=", partner.body);
        });
    }

    [Fact]
    public void ReadersFollowTheConfigAndFallBackToDefaultsWithoutIt()
    {
        // With no server the download fails and every reader falls back to its default: all ads
        // on, no banners on first play, interval 3, multiplier 1, video reward 20, continue price
        // 20, countdown and games button on, and no network ID.
        With(null, player =>
        {
            player.Boot();
            Assert.True(player.Printed("[flurry] ConfigDownloadFailed"));
            Assert.True(Config.BannerAdsEnabled() && Config.VideoAdsEnabled() && Config.InterstitialAdsEnabled() && !Config.BannersOnFirstPlay());
            Assert.Equal(new[] { 3, 1, 20, 20 }, new[] { Config.AdInterval(), Config.TokenMultiplier(), Config.VideoReward(), Config.TokensForContinue() });
            Assert.True(Config.ChristmasCountdownSupport() && Config.IsDramemexButtonEnabled());
            Assert.Null(Config.InfluenceNetworkID());
        });
        // The repo's config keeps both of those features on.
        With(Player.ServerFolder(), player =>
        {
            player.Boot();
            Assert.True(Config.ChristmasCountdownSupport() && Config.IsDramemexButtonEnabled());
        });
        // Every flag is set against its default and each number is changed, so each reader is
        // shown to follow its own key. With the games button disabled, it no longer appears on the
        // title screen.
        string[] flags = { "disablebannerads", "disablevideoads", "disableinterstitialads", "bannersonfirstplay" };
        With(Server(runner =>
        {
            foreach (string flag in flags) runner[flag] = true;
            runner["supportchristmascountdown"] = false; runner["enabledramemexbutton"] = false;
            runner["adinterval"] = 5; runner["tokenmultiplier"] = 3; runner["videoreward"] = 7; runner["tokensforcontinue"] = 9;
        }), player =>
        {
            player.Boot();
            Assert.True(!Config.BannerAdsEnabled() && !Config.VideoAdsEnabled() && !Config.InterstitialAdsEnabled() && Config.BannersOnFirstPlay());
            Assert.Equal(new[] { 5, 3, 7, 9 }, new[] { Config.AdInterval(), Config.TokenMultiplier(), Config.VideoReward(), Config.TokensForContinue() });
            Assert.False(Config.ChristmasCountdownSupport() || Config.IsDramemexButtonEnabled());
            Assert.DoesNotContain("DramemexButton", player.Screen());
        });
    }

    [Fact]
    public void AFailedDownloadIsRetriedAfterMinutesBeforeDownloadRetry()
    {
        With(null, player =>
        {
            player.Boot();
            Assert.True(player.Printed("[flurry] ConfigDownloadFailed"));
            Environment.SetEnvironmentVariable("GAMESTUDIO_SERVER", Player.ServerFolder());
            player.Do("wait 10");
            Assert.False(player.Printed("ConfigDownloadSuccess"));
            // Waiting 10 s alone does not start a new download, so the last attempt is moved back
            // by reflection to before the retry window.
            FieldInfo attempt = typeof(DramemexConfigControllerScript).GetField("lastConfigDownloadAttempt", BindingFlags.NonPublic | BindingFlags.Instance);
            // The extra 0.1 minute puts the last attempt just past minutesBeforeDownloadRetry.
            attempt.SetValue(Config, DateTime.Now.AddMinutes(-Config.minutesBeforeDownloadRetry - 0.1));
            Assert.True(WaitFor(() => player.Printed("[flurry] ConfigDownloadSuccess")));
        });
    }

    [Fact]
    public void ScoreQueueKeepsTheLatest100AndRetriesAFailedPostAfter60Seconds()
    {
        // A port with nothing listening, so every post to it fails.
        Partner closed = new Partner(listen: false);
        With(Server(runner => runner["influenceurl"] = closed.Url), player =>
        {
            player.Boot();
            // After 101 submissions the queue file starts with a count of 100 followed by score 2,
            // so the oldest entry, score 1, was dropped.
            for (int i = 1; i <= 101; i++) SocialControllerScript.instance.SubmitLatestScore(i);
            using (BinaryReader queue = new BinaryReader(File.OpenRead(Path.Combine(player.folder, "scoresforposting.dat"))))
            {
                Assert.Equal(100, queue.ReadInt32());
                Assert.Equal(2, queue.ReadInt32());
            }
            // The first post fails within 5 s, and only then does a listening partner take the
            // same port.
            Assert.True(WaitFor(() => player.Printed("Post failed"), 5));
            Partner partner = new Partner(closed.port);
            // 50 s after the failure no retry has come yet. The next retry arrives within the 60 s
            // interval plus polling, and it carries the oldest queued score, 2.
            player.Do("wait 50");
            Assert.Null(partner.body);
            Assert.True(WaitFor(() => partner.body != null));
            Assert.Contains("&score=2&", partner.body);
        });
    }
}
