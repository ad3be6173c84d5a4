/*
 * Central hub for social features, kept alive across scenes as one singleton. It signs in to
 * Google Play Games through the plugin's events, queues achievements in save data until an unlock
 * succeeds, and submits best scores to the leaderboard, analytics and local save. It also keeps a
 * capped queue of latest scores on disk and posts them one at a time to a configured web endpoint,
 * with a retry delay after failures. It shares text or a PNG through an Android send intent, and
 * it opens external links, trying the Twitter app before falling back to its web link.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;

public class SocialControllerScript : MonoBehaviour {

  /// <summary>
  /// Noof marks the end of the list and is used as the loop bound; it is not an achievement itself.
  /// androidAchievementIds is indexed by these values, so it needs at least one id for each of
  /// them.
  /// </summary>
  public enum EAchievement {
    EAchievement1,
    EAchievement2,
    EAchievement3,
    EAchievement4,
    EAchievement5,

    Noof
  }

  public static SocialControllerScript instance {
    get;
    private set;
  }

  public string iosLeaderboardName = string.Empty;
  public string androidLeaderboardName = string.Empty;

  public string[] androidAchievementIds;

  public string iosDramemexGamesLink = string.Empty;
  public string androidDramemexGamesLink = string.Empty;

  public string iosShareLink = string.Empty;
  public string iosRateLink = string.Empty;

  public string androidShareLink = string.Empty;
  public string androidRateLink = string.Empty;

  public string preScoreShareText = string.Empty;
  public string postScoreShareText = string.Empty;

  public string iosShareTitle = string.Empty;

  public string facebookLink = string.Empty;

  public string twitterLink = string.Empty;
  public string twitterAppLink = string.Empty;

  // Social networks stuff
  private bool hasAppPaused = false;
  private bool launchingTwitter = false;
  /// <summary>
  /// Set only by an explicit sign-in request, so the failure alert appears only after the user
  /// asked to sign in and never for silent sign-in attempts.
  /// </summary>
  private bool displaySignInError = false;

  private WebBehaviourScript webBehaviour;
  private float timeSinceLastRetrieve = TimeBeforeRetrieve;
  /// <summary>
  /// Seconds left before another post attempt is allowed; it is counted down only while UpdatePosts
  /// is being called.
  /// </summary>
  private float postFailCoolOff = 0.0f;

  public bool authenticated {
    get;
    private set;
  }

  /// <summary>
  /// The posting queue, oldest score first. scoresForPostingNeedSaving marks changes that
  /// SaveScoresForPosting has not yet written.
  /// </summary>
  private List<Score> scoresForPosting;
  private bool scoresForPostingNeedSaving = false;

  private const string scoresForPostingFile = "scoresforposting.dat";
  private const int maxQueuedScores = 100;
  private const float TimeBeforeRetrieve = 300.0f;
  private const float postFailRetryTime = 60.0f;

  /// <summary>
  /// Config values, when present, overwrite the inspector defaults. The web helper is added and the
  /// queue is loaded here, before any Update or SubmitLatestScore call can use them.
  /// </summary>
  void Awake() {
    if (instance != null) {
      Destroy(this.gameObject);
      return;
    }
    instance = this;
    DontDestroyOnLoad(this.gameObject);

    if (ConfigCommonScript.instance != null) {
      iosLeaderboardName = ConfigCommonScript.instance.iosLeaderboardName;
      androidLeaderboardName = ConfigCommonScript.instance.androidLeaderboardName;

      androidAchievementIds = ConfigCommonScript.instance.androidAchievementIds;

      iosDramemexGamesLink = ConfigCommonScript.instance.iosDramemexGamesLink;
      androidDramemexGamesLink = ConfigCommonScript.instance.androidDramemexGamesLink;

      iosShareLink = ConfigCommonScript.instance.iosShareLink;
      iosRateLink = ConfigCommonScript.instance.iosRateLink;

      androidShareLink = ConfigCommonScript.instance.androidShareLink;
      androidRateLink = ConfigCommonScript.instance.androidRateLink;

      preScoreShareText = ConfigCommonScript.instance.preScoreShareText;
      postScoreShareText = ConfigCommonScript.instance.postScoreShareText;

      iosShareTitle = ConfigCommonScript.instance.iosShareTitle;

      facebookLink = ConfigCommonScript.instance.facebookLink;

      twitterLink = ConfigCommonScript.instance.twitterLink;
      twitterAppLink = ConfigCommonScript.instance.twitterAppLink;
    }

    webBehaviour = gameObject.AddComponent<WebBehaviourScript>();

    LoadScoresForPosting();
  }

  void Start() {
    PlayGameServices.enableDebugLog(Debug.isDebugBuild);
    // Silent sign-in is tried only if the user signed in before and did not sign out, since
    // GooglePlaySignIn and GooglePlaySignOut set that flag.
    if (SaveDataScript.instance.AutoSignInGooglePlay()) {
      PlayGameServices.attemptSilentAuthentication();
    }
  }

  /// <summary>
  /// The queue is written when the app goes into the background. hasAppPaused lets the Twitter
  /// routine detect that another app took focus.
  /// </summary>
  void OnApplicationPause(bool isInPause) {
    if (isInPause) {
      hasAppPaused = true;
      SaveScoresForPosting();
    }
  }

  /// <summary>
  /// Handlers are attached while enabled and removed in OnDisable, so a disabled or destroyed copy
  /// gets no plugin events.
  /// </summary>
  void OnEnable() {
    GPGManager.authenticationSucceededEvent += AuthenticationSucceededEvent;
    GPGManager.authenticationFailedEvent += AuthenticationFailedEvent;
    GPGManager.unlockAchievementFailedEvent += UnlockAchievementFailedEvent;
    GPGManager.unlockAchievementSucceededEvent += UnlockAchievementSucceededEvent;
  }

  void OnDisable() {
    // Remove all event handlers
    GPGManager.authenticationSucceededEvent -= AuthenticationSucceededEvent;
    GPGManager.authenticationFailedEvent -= AuthenticationFailedEvent;
    GPGManager.unlockAchievementFailedEvent -= UnlockAchievementFailedEvent;
    GPGManager.unlockAchievementSucceededEvent -= UnlockAchievementSucceededEvent;
  }

  void AuthenticationSucceededEvent(string param) {
    if (Debug.isDebugBuild) {
      Debug.Log("authenticationSucceededEvent: " + param);
    }
    // Once signed in, achievements queued while offline are sent and save data is refreshed from
    // the cloud.
    authenticated = true;

    // Update any queued achievements
    UpdateAchievements();

    // Update save data from the cloud
    SaveDataScript.instance.LoadCloudData();

    // Clear display error flag
    displaySignInError = false;
  }

  void AuthenticationFailedEvent(string error) {
    if (Debug.isDebugBuild) {
      Debug.Log("authenticationFailedEvent: " + error);
    }

    authenticated = false;
    
    // The flag is cleared after every result, so only the attempt that set it can show an alert.
    if( displaySignInError) {
      AlertPanelScript.instance.Alert("Google Play", "Could not sign-in to Google Play services, please try again later!", null, new AlertPanelScript.ButtonCallback(OnAlertAuthenticationFailed));
    }

    // Clear display error flag
    displaySignInError = false;
  }

  void OnAlertAuthenticationFailed() {
    // Do nothing
  }

  void UnlockAchievementFailedEvent(string achievementId, string error) {
    if (Debug.isDebugBuild) {
      Debug.Log("unlockAchievementFailedEvent. achievementId: " + achievementId + ", error: " + error);
    }
  }

  void UnlockAchievementSucceededEvent(string achievementId, bool newlyUnlocked) {
    if (Debug.isDebugBuild) {
      Debug.Log("unlockAchievementSucceededEvent. achievementId: " + achievementId + ", newlyUnlocked: " + newlyUnlocked);
    }

    // Remove linked achievement from queue
    for (EAchievement i = EAchievement.EAchievement1; i < EAchievement.Noof; ++i) {
      if (achievementId.CompareTo(androidAchievementIds[(int)i]) == 0) {
        SaveDataScript.instance.QueueAchievement(i, false);
        SaveDataScript.instance.Save();
        break;
      }
    }
  }

  /// <summary>
  /// Sends an unlock for every achievement still flagged in save data. Flags are cleared only by
  /// the success event, so a failed unlock is tried again the next time this runs.
  /// </summary>
  void UpdateAchievements() {
    // Do we have any linked achivements to unlock?
    for (EAchievement i = EAchievement.EAchievement1; i < EAchievement.Noof; ++i) {
      if (SaveDataScript.instance.IsAchievementQueued(i)) {
        PlayGameServices.unlockAchievement(androidAchievementIds[(int)i], true);
      }
    }
  }

  void SubmitScoreFailedEvent(string id, string error) {
    if (Debug.isDebugBuild) {
      Debug.Log("SubmitScoreFailedEvent");
    }
  }

  void SubmitScoreSucceededEvent(string id, Dictionary<string, object> extraData) {
    if (Debug.isDebugBuild) {
      Debug.Log("SubmitScoreSucceededEvent");
    }
  }

  /// <summary>
  /// Does nothing if already signed in. Otherwise it enables the error alert for this attempt and
  /// turns on automatic sign-in for later launches.
  /// </summary>
  public void GooglePlaySignIn() {
    if (!authenticated) {
      // Set display error flag
      displaySignInError = true;

      PlayGameServices.authenticate();

      SaveDataScript.instance.SetAutoSignInGooglePlay(true);
    }
  }

  public bool IsShareSupported() {
    return true;
  }

  public void GooglePlaySignOut() {
    if (authenticated) {
      PlayGameServices.signOut();
      authenticated = false;

      SaveDataScript.instance.SetAutoSignInGooglePlay(false);
    }
  }

  /// <summary>
  /// Queued scores are posted only when the game state is not Ingame. If there is no game
  /// controller yet, nothing is posted.
  /// </summary>
  void Update() {
    if (timeSinceLastRetrieve < TimeBeforeRetrieve) {
      timeSinceLastRetrieve += Time.unscaledDeltaTime;
    }

    if (GameControllerScript.instance != null && GameControllerScript.instance.GetState() != EGameState.Ingame) {
      UpdatePosts();
    }
  }

  public void OpenLeaderboards() {
    if (!string.IsNullOrEmpty(androidLeaderboardName)) {
      PlayGameServices.showLeaderboard(androidLeaderboardName);
    }
  }

  public void OpenAchievements() {
    PlayGameServices.showAchievements();
  }

  public bool IsLeaderboardSupported() {
    return authenticated;
  }

  public bool IsAchievementsSupported() {
    return authenticated;
  }

  public bool CanAppBeRated() {
    return true;
  }

  /// <summary>
  /// A score is queued only when both the network id and the offer id are configured. Posting is
  /// then tried at once, whether or not anything was queued.
  /// </summary>
  public void SubmitLatestScore(int value) {
    // Get network and offer ids, if either isn't set we don't post
    string networkId = DramemexConfigControllerScript.instance.InfluenceNetworkID();
    string offerId = DramemexConfigControllerScript.instance.InfluenceOfferID();
    if (!string.IsNullOrEmpty(networkId) && !string.IsNullOrEmpty(offerId)) {
      // Trims from the front so the queue stays at most 100 after the add. With 100 queued, 100 +
      // 1 - 100 = 1 oldest score is removed.
      if (scoresForPosting.Count + 1 > maxQueuedScores) {
        // Remove oldest score
        scoresForPosting.RemoveRange(0, scoresForPosting.Count + 1 - maxQueuedScores);
      }

      // Add score at the back of the queue
      scoresForPosting.Add(new Score(value, System.DateTime.Now));
      // Saved immediately, so a queued score survives the app being killed before the next pause.
      scoresForPostingNeedSaving = true;
      SaveScoresForPosting();
    }
    // Try to post a score
    UpdatePosts();
  }

  /// <summary>
  /// The file holds an Int32 count, then for each score an Int32 value and an Int64 from
  /// DateTime.ToBinary. A missing, short or unreadable file leaves an empty queue. Afterwards the
  /// in-memory list matches the file, so nothing needs saving.
  /// </summary>
  private void LoadScoresForPosting() {
    string path = Application.persistentDataPath + "/" + scoresForPostingFile;
    scoresForPosting = null;
    if (System.IO.File.Exists(path)) {
      System.IO.FileStream fs = null;
      try {
        fs = System.IO.File.Open(path, System.IO.FileMode.Open);
        System.IO.BinaryReader reader = new System.IO.BinaryReader(fs);
        int count = reader.ReadInt32();
        List<Score> loaded = new List<Score>(maxQueuedScores);
        for (int i = 0; i < count; ++i) {
          int value = reader.ReadInt32();
          long timestamp = reader.ReadInt64();
          loaded.Add(new Score(value, System.DateTime.FromBinary(timestamp)));
        }
        scoresForPosting = loaded;
      } catch {
        if (Debug.isDebugBuild) {
          Debug.Log("Failed to Deserialize scoresForPosting");
        }
        scoresForPosting = null;
      } finally {
        if (fs != null) {
          fs.Close();
        }
      }

      if (Debug.isDebugBuild && scoresForPosting != null) {
        Debug.Log("Loaded " + scoresForPosting.Count + " scores for posting");
      }
    }

    // Did we fail to load, create new list
    if (scoresForPosting == null) {
      scoresForPosting = new List<Score>(maxQueuedScores);
    }

    scoresForPostingNeedSaving = false;
  }

  /// <summary>
  /// Writes only when there are unsaved changes. An empty queue deletes the file instead of writing
  /// a zero count.
  /// </summary>
  private void SaveScoresForPosting() {
    // Save if required
    if (scoresForPosting != null && scoresForPostingNeedSaving) {
      string path = Application.persistentDataPath + "/" + scoresForPostingFile;
      if (scoresForPosting.Count > 0) {
        System.IO.FileStream fs = null;
        try {
          fs = System.IO.File.Create(path);
          System.IO.BinaryWriter writer = new System.IO.BinaryWriter(fs);
          writer.Write(scoresForPosting.Count);
          foreach (Score score in scoresForPosting) {
            writer.Write(score.value);
            writer.Write(score.timestamp.ToBinary());
          }
          writer.Flush();
        } catch {
          if (Debug.isDebugBuild) {
            Debug.Log("Exception saving scores for posting");
          }
          // Returning here skips clearing the unsaved flag, so a failed write is tried again on
          // the next save.
          return;
        } finally {
          if (fs != null) {
            fs.Close();
          }
        }
        if (Debug.isDebugBuild) {
          Debug.Log("Saved " + scoresForPosting.Count + " scores for posting");
        }
      } else {
        // Delete file
        try {
          if (System.IO.File.Exists(path)) {
            System.IO.File.Delete(path);
          }
        } catch {
          if (Debug.isDebugBuild) {
            Debug.Log("Exception deleting scores for posting");
          }
        }
      }
      // Reached after a write or a delete attempt, even if the delete threw.
      scoresForPostingNeedSaving = false;
    }
  }

  private void UpdatePosts() {
    if (postFailCoolOff > 0.0f) {
      postFailCoolOff -= Time.unscaledDeltaTime;
    }

    // At most one post is in flight. The queue must be non-empty, the retry delay must have
    // elapsed, and the config controller must report its file as in date.
    if (!webBehaviour.posting && scoresForPosting.Count > 0 && postFailCoolOff <= 0.0f && DramemexConfigControllerScript.instance.IsConfigFileInDate()) {
      // Get network and offer ids, if either isn't set we won't be able to post
      string networkId = DramemexConfigControllerScript.instance.InfluenceNetworkID();
      string offerId = DramemexConfigControllerScript.instance.InfluenceOfferID();
      if (!string.IsNullOrEmpty(networkId) && !string.IsNullOrEmpty(offerId)) {
        // Ensure that latest score tracking is enabled and the url is valid
        string adId = AdControllerScript.instance.advertisingId;
        string latestScoreUrl = DramemexConfigControllerScript.instance.InfluenceURL();

        // Only the oldest score is sent. The rest wait for later frames once this one succeeds and
        // is removed.
        Score score = scoresForPosting[0];
        string completedDate = score.timestamp.ToString( DramemexConfigControllerScript.instance.InfluenceTimeStampFormat());

        if (Debug.isDebugBuild) {
          Debug.Log("Post score, network_id: " + networkId + ", offer_id: " + offerId + ", idfa: " + adId + ", tracking: " + AdControllerScript.instance.trackingEnabled + ", score: " + score.value + ", completed: " + completedDate);
        }

        // Posts only when ad tracking is enabled and both the advertising id and the URL are
        // non-empty. Otherwise the score stays queued and the check runs again on the next call.
        if (AdControllerScript.instance.trackingEnabled && !string.IsNullOrEmpty(adId) && !string.IsNullOrEmpty(latestScoreUrl)) {
          WWWForm form = new WWWForm();
          form.AddField("network_id", networkId);
          form.AddField("offer_id", offerId);
          form.AddField("google_aid", adId);
          form.AddField("score", score.value.ToString());
          form.AddField("completed", completedDate);

          // The Score object is passed as context, so the callback can remove exactly this entry.
          webBehaviour.Post(latestScoreUrl, form, PostCallback, score);
        }
      } else {
        // Score stale, remove it
        scoresForPosting.Clear();
        scoresForPostingNeedSaving = true;
      }
    }
  }

  /// <summary>
  /// Success removes the posted score by reference, which does nothing if it has already been
  /// trimmed from the queue. Failure sets a 60 second delay before the next attempt, and the score
  /// stays at the head of the queue.
  /// </summary>
  public void PostCallback(object context, bool success) {
    if (success) {
      // If result is okay, we can remove score
      Score score = (Score)context;
      if (scoresForPosting.Contains(score)) {
        scoresForPosting.Remove(score);
        scoresForPostingNeedSaving = true;
        if (Debug.isDebugBuild) {
          Debug.Log("Post success score removed");
        }
      }
    } else {
      // Re-try posting later
      postFailCoolOff = postFailRetryTime;
    }
  }

  /// <summary>
  /// The leaderboard submission needs a sign-in and a leaderboard name, but the analytics event and
  /// the local save always happen.
  /// </summary>
  public void SubmitBestScore(int value) {
    // Submit to Google Play
    if (authenticated && !string.IsNullOrEmpty(androidLeaderboardName)) {
      PlayGameServices.submitScore(androidLeaderboardName, value, string.Empty);
    }

    // Submit to Flurry
    FlurryControllerScript.instance.LogEventWithParameters("Score", "Value", value.ToString());

    // Save locally
    SaveDataScript.instance.SetScore(value);
    SaveDataScript.instance.Save();

    if (Debug.isDebugBuild) {
      Debug.Log("Submit score: " + value);
    }
  }

  /// <summary>
  /// Queues the achievement in save data first, so it is kept until the success event clears it,
  /// even if no one is signed in now.
  /// </summary>
  public void SubmitAchievement(EAchievement achievement) {
    SaveDataScript.instance.QueueAchievement(achievement, true);
    SaveDataScript.instance.Save();

    // Unlock any queued achievements
    UpdateAchievements();
  }

  public void Share(int score) {
    // The text is the prefix, the score, the suffix, a space, then the Android share link.
    string text = preScoreShareText + score.ToString() + postScoreShareText + " " + androidShareLink;

    Share(text, null);
  }

  /// <summary>
  /// Builds an Android ACTION_SEND intent and starts it from Unity's current activity. An image is
  /// encoded as PNG into the temporary cache, attached as a file URI, and the type set to
  /// image/png; otherwise the type is text/plain. The text and the iosShareTitle subject are added
  /// in both cases.
  /// </summary>
  public void Share(string text, Texture2D image = null) {
    FlurryControllerScript.instance.LogEvent("Share");

    AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
    AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
    intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
    if (image != null) {
      // Convert texture to png, save and post
      byte[] bytes = image.EncodeToPNG();
      string filename = System.IO.Path.Combine(Application.temporaryCachePath, "imageToShare.png");
      System.IO.File.WriteAllBytes(filename, bytes);

      AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
      AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + filename);

      intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
      intentObject.Call<AndroidJavaObject>("setType", "image/png");
    } else {
      intentObject.Call<AndroidJavaObject>("setType", "text/plain");
    }
    intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text);
    intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), iosShareTitle);

    AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
    currentActivity.Call("startActivity", intentObject);
  }


  public void OpenFacebook() {
    if (launchingTwitter) {
      return;
    }
    Application.OpenURL(facebookLink);
    FlurryControllerScript.instance.LogEvent("FacebookLink");
  }

  public void OpenTwitter() {
    if (launchingTwitter) {
      return;
    }
    SFXControllerScript.instance.PlaySound( ESound.Click);

    FlurryControllerScript.instance.LogEvent("TwitterLink");
    StartCoroutine(OpenTwitterRoutine());
  }

  /// <summary>
  /// Opens the app link, then waits one real-time second. If the app was paused in that time, the
  /// Twitter app is taken to have opened; if not, the web link is opened. launchingTwitter is set
  /// for the whole wait, so repeated presses are ignored.
  /// </summary>
  private IEnumerator OpenTwitterRoutine() {
    launchingTwitter = true;
    hasAppPaused = false;
    Application.OpenURL(twitterAppLink);
    yield return new WaitForSecondsRealtime( 1.0f);

    if (hasAppPaused) {
      // If user has paused application then the twitter app was probably launched
      hasAppPaused = false;
    } else {
      Application.OpenURL(twitterLink);
    }
    launchingTwitter = false;
  }

  public void OpenRateApp() {
    Application.OpenURL(androidRateLink);
    FlurryControllerScript.instance.LogEvent("RateApp");
  }

  public void OpenDramemexGames() {
    Application.OpenURL(androidDramemexGamesLink);
    FlurryControllerScript.instance.LogEvent("MoreGamesLink");
  }

  public void LoadScores() {
  }
}
