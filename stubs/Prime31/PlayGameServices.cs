// Stand-in for Prime31's Google Play Game Services plugin (a sign-in service): plain, but it answers with the
// plugin's events, at once; snapshots are kept per name for the session.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public enum GPGSnapshotConflictPolicy { LongestPlaytime = 1 }

    public class GPGSnapshotMetadata
    {
        public string name;
        public string description;
        public double lastModifiedTimestamp; // milliseconds since the epoch
    }

    public class GPGSnapshot
    {
        public GPGSnapshotMetadata metadata = new GPGSnapshotMetadata();
        public byte[] snapshotData;
    }

    public static class GPGManager
    {
        public static event Action<string> authenticationSucceededEvent;
        public static event Action<string> authenticationFailedEvent;
        public static event Action<string, bool> unlockAchievementSucceededEvent;
        public static event Action<string, string> unlockAchievementFailedEvent;
        public static event Action<GPGSnapshot> loadSnapshotSucceededEvent;
        public static event Action<string> loadSnapshotFailedEvent;
        public static event Action saveSnapshotSucceededEvent;
        public static event Action<string> saveSnapshotFailedEvent;

        internal static void AuthenticationSucceeded(string id) { authenticationSucceededEvent?.Invoke(id); }
        internal static void AuthenticationFailed(string error) { authenticationFailedEvent?.Invoke(error); }
        internal static void UnlockAchievementSucceeded(string id, bool newlyUnlocked) { unlockAchievementSucceededEvent?.Invoke(id, newlyUnlocked); }
        internal static void UnlockAchievementFailed(string id, string error) { unlockAchievementFailedEvent?.Invoke(id, error); }
        internal static void LoadSnapshotSucceeded(GPGSnapshot snapshot) { loadSnapshotSucceededEvent?.Invoke(snapshot); }
        internal static void LoadSnapshotFailed(string error) { loadSnapshotFailedEvent?.Invoke(error); }
        internal static void SaveSnapshotSucceeded() { saveSnapshotSucceededEvent?.Invoke(); }
        internal static void SaveSnapshotFailed(string error) { saveSnapshotFailedEvent?.Invoke(error); }
    }

    public static class PlayGameServices
    {
        const string PlayerId = "player-0001";
        static bool signedIn;
        static bool failSignIn;
        static double lastTimestamp;
        static readonly Dictionary<string, GPGSnapshot> snapshots = new Dictionary<string, GPGSnapshot>();
        static readonly HashSet<string> unlocked = new HashSet<string>();

        // For tests: the next sign-ins fail (as with no account or no network) while set.
        public static void FailSignInForTest(bool fail)
        {
            failSignIn = fail;
        }

        // For tests: signed out, no snapshots, no achievements, sign-in working.
        public static void Reset()
        {
            signedIn = false;
            failSignIn = false;
            lastTimestamp = 0;
            snapshots.Clear();
            unlocked.Clear();
        }

        static void Print(string line)
        {
            EngineHost.Print("[playgames] " + line);
        }

        public static void enableDebugLog(bool shouldEnable) { }

        public static void attemptSilentAuthentication()
        {
            authenticate();
        }

        public static void authenticate()
        {
            signedIn = !failSignIn;
            Print(signedIn ? "signed in" : "sign-in failed");
            if (signedIn)
            {
                GPGManager.AuthenticationSucceeded(PlayerId);
            }
            else
            {
                GPGManager.AuthenticationFailed("sign-in failed");
            }
        }

        public static void signOut()
        {
            signedIn = false;
            Print("signed out");
        }

        public static void unlockAchievement(string achievementId, bool showsCompletionNotification = true)
        {
            if (!signedIn)
            {
                Print("unlock achievement " + achievementId + ": not signed in");
                GPGManager.UnlockAchievementFailed(achievementId, "not signed in");
                return;
            }
            bool newlyUnlocked = unlocked.Add(achievementId);
            Print("unlock achievement " + achievementId + (newlyUnlocked ? "" : " (already unlocked)"));
            GPGManager.UnlockAchievementSucceeded(achievementId, newlyUnlocked);
        }

        public static void showAchievements()
        {
            Print("show achievements");
        }

        public static void showLeaderboard(string leaderboardId)
        {
            Print("show leaderboard " + leaderboardId);
        }

        public static void submitScore(string leaderboardId, long score, string scoreTag = null)
        {
            Print("submit score " + score + " to " + leaderboardId);
        }

        public static void saveSnapshot(string snapshotName, bool createIfMissing, byte[] data, string description, GPGSnapshotConflictPolicy conflictPolicy)
        {
            if (!signedIn || (!createIfMissing && !snapshots.ContainsKey(snapshotName)))
            {
                Print("save snapshot " + snapshotName + ": failed");
                GPGManager.SaveSnapshotFailed(signedIn ? "snapshot not found" : "not signed in");
                return;
            }
            GPGSnapshot snapshot = new GPGSnapshot();
            snapshot.metadata.name = snapshotName;
            snapshot.metadata.description = description;
            snapshot.metadata.lastModifiedTimestamp = lastTimestamp = Math.Max(lastTimestamp + 1, Math.Floor((DateTime.UtcNow - DateTime.UnixEpoch).TotalMilliseconds));
            snapshot.snapshotData = (byte[])data.Clone();
            snapshots[snapshotName] = snapshot;
            Print("save snapshot " + snapshotName + " (" + data.Length + " bytes)");
            GPGManager.SaveSnapshotSucceeded();
        }

        public static void loadSnapshot(string snapshotName)
        {
            GPGSnapshot stored;
            if (!signedIn || !snapshots.TryGetValue(snapshotName, out stored))
            {
                Print("load snapshot " + snapshotName + ": " + (signedIn ? "none" : "not signed in"));
                GPGManager.LoadSnapshotFailed(signedIn ? "snapshot not found" : "not signed in");
                return;
            }
            GPGSnapshot snapshot = new GPGSnapshot();
            snapshot.metadata.name = stored.metadata.name;
            snapshot.metadata.description = stored.metadata.description;
            snapshot.metadata.lastModifiedTimestamp = stored.metadata.lastModifiedTimestamp;
            snapshot.snapshotData = (byte[])stored.snapshotData.Clone();
            Print("load snapshot " + snapshotName);
            GPGManager.LoadSnapshotSucceeded(snapshot);
        }

        public static void deleteSnapshot(string snapshotName)
        {
            if (signedIn && snapshots.Remove(snapshotName))
            {
                Print("delete snapshot " + snapshotName);
            }
        }
    }
}
