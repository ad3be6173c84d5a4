using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Prime31;
using UnityEngine.UI;

public class DramemexConfigControllerScript : MonoBehaviour 
{
	public bool debugOutput;
	public bool defaultBannerOnFirstPlay = false;
	
	private string adImageName;
	private bool hasDownloadedAdThisSession;
	private bool loadingAdImage;
	
	private string localStorageDir;
	private const string iosConfigFileName = "ios-appconfig.json";
	private const string androidConfigFileName = "android-appconfig.json";
	
	private string configFileName;
	private Dictionary<string,object> configDict;
	private Dictionary<string,object> allProductsDict;
	private Dictionary<string,object> thisProductDict;
	private Dictionary<string,object> adProduct;
	
	private List<Dictionary<string,object>> ads = new List<Dictionary<string,object>>();
	
	private int tokenSpecialsInOtherGames;
	private int notificationInOtherGames;
	
	public const string productsKey = "products";
	public const string adImageKey = "startupimage";
	public const string adsArrayKey = "ads";
	public const string adURLKey = "url";
	public const string disableBannerAdsKey = "disablebannerads";
	public const string disableVideoAdsKey = "disablevideoads";
	public const string disableInterstitialAdsKey = "disableinterstitialads";
	public const string bannersOnFirstPlayKey = "bannersonfirstplay";
	public const string adIntervalKey = "adinterval";
	public const string downloadedKey = "downloaded";
	public const string downloadFailedKey = "downloadfailed"; 
	
	// config
	public const string tokenMultiplierKey = "tokenmultiplier";
	public const string bannerInfoTextKey = "bannerinfotext";
	public const string startupAdFileKey = "startupadsfile";
	public const string startupInfoTextKey = "startupinfotext";
	
	// local storage
	public const string startupAdsLocation = "startupads";
	public const string badgesLocation = "badges";
	public const string bannerAdsLocation = "banners";
	
	// product keys
	public const string appInstalledKey = "installed";
	public const string urlSchemeKey = "urlscheme";
	public const string urlKey = "url";
	public const string bannerImageKey = "bannerimage";
	public const string bundleIDKey = "bundleid"; 		// android
	public const string videoRewardKey = "videoreward"; // android
	public const string dramemexBadgeKey = "badgeimage";
	public const string supportChristmasCountdownKey = "supportchristmascountdown";
	public const string influenceNetworkIDKey = "influencenetworkid";
	public const string influenceOfferIDKey = "influenceofferid";
	public const string influenceURLKey = "influenceurl";
	public const string influenceTimeStampFormatKey = "influencetimestampformat";
	public const string tokensForContinueKey = "tokensforcontinue";
	public const string enableDramemexButtonKey = "enabledramemexbutton";
	
	private DateTime lastConfigDownloadTime;
	private DateTime lastConfigDownloadAttempt;
	private bool forceConfigDownload = false;
	
	private NetworkReachability networkReachabilityOnStart;
	
	public string iosDramemexID = "noads";
	public string androidDramemexID = "noads";
	public string desktopDramemexID = "noads";
	public int defaultAdInterval = 3;
	public bool defaultVideoEnabled = true;
	public int minutesBeforeDownloadRetry = 10;
	
	public string adURL
	{
		get; private set;
	}	
	
	public Texture2D adImage
	{
		get; private set;
	}
	
	public string adInfoText
	{
		get; private set;
	}

	public string appID
	{
		get; private set;
	}
	
	public static DramemexConfigControllerScript instance
	{
		get; private set;
	}
	
	#region setup
	private void Awake() 
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
			
		if (ConfigCommonScript.instance != null) 
		{
			iosDramemexID = ConfigCommonScript.instance.iosDramemexID;
			androidDramemexID = ConfigCommonScript.instance.androidDramemexID;
			desktopDramemexID = ConfigCommonScript.instance.desktopDramemexID;
			defaultAdInterval = ConfigCommonScript.instance.defaultAdInterval;
			defaultVideoEnabled = ConfigCommonScript.instance.defaultVideoEnabled;
			defaultBannerOnFirstPlay = ConfigCommonScript.instance.defaultBannerOnFirstPlay;
		}
		appID = desktopDramemexID;
		configFileName = iosConfigFileName;
		#if UNITY_IPHONE||UNITY_IOS
		appID = iosDramemexID;
		configFileName = iosConfigFileName;
		#elif UNITY_ANDROID
		appID = androidDramemexID;
		configFileName = androidConfigFileName;
		#endif
		
		localStorageDir = Application.temporaryCachePath + "/";
		
		try 
		{
			Directory.CreateDirectory(localStorageDir + startupAdsLocation);
			Directory.CreateDirectory(localStorageDir + bannerAdsLocation);
			Directory.CreateDirectory(localStorageDir + badgesLocation);
		}
		catch {}
		
		// used when new in-game artwork has been added
		if (PlayerPrefs.GetInt("ForceConfigDownload", 0) == 1) forceConfigDownload = true;
	}
	
	private void Start() 
	{	
		networkReachabilityOnStart = Application.internetReachability;
		
		lastConfigDownloadAttempt = DateTime.Now.AddYears(-1);
		
		lastConfigDownloadTime = DateTime.Now.AddYears(-1);
			
		BackgroundLoadManagerScript.instance.UnloadFile(configFileName);
		BackgroundLoadManagerScript.instance.LoadFile(configFileName, OnConfigLoaded);
	}
	
	void Update()
	{
		// if the network was reachable on start, try to prepare an ad every frame
		if (!AdReadyToDisplay() && (networkReachabilityOnStart != NetworkReachability.NotReachable)) PrepareAd();
		
		// try to download the latest config file if need be
		if (forceConfigDownload || !IsConfigFileInDate())
		{	
			if (((DateTime.Now - lastConfigDownloadAttempt).TotalMinutes > minutesBeforeDownloadRetry) && 
				!DownloadManagerScript.instance.PendingDownload(configFileName) && !BackgroundLoadManagerScript.instance.PendingLoad(configFileName))
			
				DownloadManagerScript.instance.AddToQueue(configFileName, OnConfigDownload, 60f, true);
		}
	}
	#endregion
	
	private void OnConfigDownload(string file, bool success)
	{
		if (success)
		{
			lastConfigDownloadAttempt = DateTime.Now;
		
			// config is newly downloaded, unload the old one if present to enable an update
			BackgroundLoadManagerScript.instance.UnloadFile(configFileName);
			BackgroundLoadManagerScript.instance.LoadFile(configFileName, OnConfigLoaded);
			
			forceConfigDownload = false;
			
			FlurryControllerScript.instance.LogEvent("ConfigDownloadSuccess");	
		}
		else
		{
			lastConfigDownloadAttempt = DateTime.Now;
			
			DownloadManagerScript.instance.RemoveFromQueue(file);
			
			FlurryControllerScript.instance.LogEvent("ConfigDownloadFailed");	
		}
	}

	private void OnConfigLoaded(string file, bool success)
	{
		if (success)
		{
			DateTime lastModified;
			WWW configData = BackgroundLoadManagerScript.instance.GetFileData(file, out lastModified);
			
			string configFile = configData.text;
			
			lastConfigDownloadTime = lastModified;

			if (configFile != null && ParseConfigFile(configFile))
			{
				DeleteLocalUnusedBadges();
				DeleteLocalUnusedBanners();
				DeleteLocalUnusedAds();		
			}
			
			FlurryControllerScript.instance.LogEvent("ConfigLoadSuccess");
		}
		else FlurryControllerScript.instance.LogEvent("ConfigLoadFail");
	}
	
	private bool ParseConfigFile(string configFile)
	{
		Dictionary<string,object> configDictTemp = null;
		
		try {configDictTemp = configFile.dictionaryFromJson();}
		catch {configDictTemp = null;}

		if (configDictTemp != null)
		{
			configDict = configDictTemp;

			Dictionary<string,object> allProductsDictTemp;
			if (configDict.TryGetValue(productsKey, out allProductsDictTemp))
			{
				// apply new products dict
				allProductsDict = allProductsDictTemp;
				
				// reset stats
				tokenSpecialsInOtherGames = 0;
				notificationInOtherGames = 0;

				LoadAllGameBanners();
				CheckForInstalled();
				
				if (DramemexGamesPanelScript.instance != null) DramemexGamesPanelScript.instance.PopulateGames(allProductsDict);
				
				FlurryControllerScript.instance.LogEvent("ConfigFileParsed");
				
				Dictionary<string,object> thisProductDictTemp;
				if (allProductsDict.TryGetValue(appID, out thisProductDictTemp))
				{
					thisProductDict = thisProductDictTemp;
					
					if (thisProductDict != null)
					{
						if (Debug.isDebugBuild && debugOutput) Debug.Log("DramemexConfig:ParseConfigFile success");
						
						// see if there's a file of ad spaces and parse that too
						string startupAdsFile;
						Dictionary<string,object> adsDictTemp;
						List<object> adsArray;
						if (thisProductDict.TryGetValue(startupAdFileKey, out startupAdsFile) && configDict.TryGetValue(adsArrayKey, out adsDictTemp) && adsDictTemp.TryGetValue(startupAdsFile, out adsArray))
						{
							ParseAdFile(adsArray);
							CheckAdsForDownloadedImages();
							StartAdDownloading();
						}
						
						// update stats
						foreach (Dictionary<string,object> p in allProductsDict.Values)
						{
							if (p == thisProductDict) continue; // dont include this game's data in stats
							
							object temp;
							if (p.TryGetValue(tokenMultiplierKey, out temp)) tokenSpecialsInOtherGames++;
							else if (p.TryGetValue(bannerInfoTextKey, out temp) && !p.ContainsKey(appInstalledKey)) notificationInOtherGames++;
						}
						
						return true;
					}
				}
				
			}
		}
		else FlurryControllerScript.instance.LogEvent("ConfigFileFail");
		
		return false;
	}
	
	private void LoadAllGameBanners()
	{
		foreach (Dictionary<string,object> p in allProductsDict.Values)
		{
			string bannerURL;
			if (p.TryGetValue(bannerImageKey, out bannerURL))
			{
				if (!BackgroundLoadManagerScript.instance.LoadFile(bannerURL, null))
				{
					DownloadManagerScript.instance.AddToQueue(bannerURL, OnBannerDownload, 60f, false);
				}
			}
		}
	}
	
	public void CheckForInstalled()
	{
		if (allProductsDict == null) return;
		
		foreach (Dictionary<string,object> p in allProductsDict.Values)
		{
			if (IsProductInstalled(p))
			{
				if (!p.ContainsKey(appInstalledKey)) p.Add(appInstalledKey, true);
			}
			else if (p.ContainsKey(appInstalledKey)) p.Remove(appInstalledKey); 
		}
	}
	
	private void OnBannerDownload(string file, bool success)
	{
		if (success)
		{
			BackgroundLoadManagerScript.instance.LoadFile(file, null);
		}
	}
	
	public bool IsConfigFileInDate()
	{
		return DateTime.Now.Date.CompareTo(lastConfigDownloadTime.Date) == 0;
	}

	private void CheckAdsForDownloadedImages()
	{
		foreach (Dictionary<string,object> ad in ads)
		{
			string startupAdFile;
			if (ad.TryGetValue(adImageKey, out startupAdFile) && 
				!ad.ContainsKey(downloadedKey) && 
				File.Exists(localStorageDir + startupAdFile)) 
			{
				ad.Add(downloadedKey, true);
			}
		}
	}
	
	private void DeleteLocalUnusedAds()
	{
		string[] localFiles;
		try {localFiles = Directory.GetFiles(localStorageDir + startupAdsLocation + "/", "*.*", SearchOption.TopDirectoryOnly);}
		catch {return;}
		
		string downloadingFile = DownloadManagerScript.instance.CurrentlyDownloading();
		
		foreach (string localFile in localFiles)
		{
			bool usedFileFound = false;
			foreach (Dictionary<string,object> p in allProductsDict.Values)
			{
				string startupAdFile;
				if (p.TryGetValue(adImageKey, out startupAdFile))
				{
					if (downloadingFile != null && localFile.EndsWith(downloadingFile)) usedFileFound = true; // dont delete file currently being downloaded
					
					try 
					{
						if (Path.GetFileName(startupAdFile).CompareTo(Path.GetFileName(localFile)) == 0) usedFileFound = true;
					}
					catch {}
				}
			}
			
			if (!usedFileFound)
			{
				if (Debug.isDebugBuild && debugOutput) Debug.Log("DramemexConfig:DeleteLocalUnusedAds: deleting local file: " + localFile);
				try {File.Delete(localFile);}catch{if (Debug.isDebugBuild && debugOutput) Debug.Log("DramemexConfig:DeleteLocalUnusedAds: could not delete file: " + localFile);}		
			}
		}
	}
	
	private void DeleteLocalUnusedBadges()
	{
		string[] localFiles;
		try {localFiles = Directory.GetFiles(localStorageDir + badgesLocation + "/", "*.*", SearchOption.TopDirectoryOnly);}
		catch {return;}
		
		string downloadingFile = DownloadManagerScript.instance.CurrentlyDownloading();
		
		foreach (string localFile in localFiles)
		{
			bool usedFileFound = false;
			foreach (Dictionary<string,object> p in allProductsDict.Values)
			{
				string badgeFile;
				if (p.TryGetValue(dramemexBadgeKey, out badgeFile))
				{
					if (downloadingFile != null && localFile.EndsWith(downloadingFile)) usedFileFound = true; // dont delete file currently being downloaded
					
					try 
					{
						if (Path.GetFileName(badgeFile).CompareTo(Path.GetFileName(localFile)) == 0) usedFileFound = true;
					}
					catch {}
				}
			}
			
			if (!usedFileFound)
			{
				if (Debug.isDebugBuild && debugOutput) Debug.Log("DramemexConfig:DeleteLocalUnusedBadges: deleting local file: " + localFile);
				try {File.Delete(localFile);}catch{if (Debug.isDebugBuild && debugOutput) Debug.Log("DramemexConfig:DeleteLocalUnusedBadges: could not delete file: " + localFile);}
			}
		}
	}
	
		private void DeleteLocalUnusedBanners()
	{
		string[] localFiles;
		try {localFiles = Directory.GetFiles(localStorageDir + bannerAdsLocation + "/", "*.*", SearchOption.TopDirectoryOnly);}
		catch {return;}
		
		string downloadingFile = DownloadManagerScript.instance.CurrentlyDownloading();
		
		foreach (string localFile in localFiles)
		{
			bool usedFileFound = false;
			foreach (Dictionary<string,object> p in allProductsDict.Values)
			{
				string bannerFile;
				if (p.TryGetValue(bannerImageKey, out bannerFile))
				{
					if (downloadingFile != null && localFile.EndsWith(downloadingFile)) usedFileFound = true; // dont delete file currently being downloaded
					
					try 
					{
						if (Path.GetFileName(bannerFile).CompareTo(Path.GetFileName(localFile)) == 0) usedFileFound = true;
					}
					catch {}
				}
			}
			
			if (!usedFileFound)
			{
				if (Debug.isDebugBuild && debugOutput) Debug.Log("DramemexConfig:DeleteLocalUnusedBanners: deleting local file: " + localFile);
				try {File.Delete(localFile);}catch{if (Debug.isDebugBuild && debugOutput) Debug.Log("DramemexConfig:DeleteLocalUnusedBanners: could not delete file: " + localFile);}
			}
		}
	}

	private void ParseAdFile(List<object> adsArray)
	{
		adProduct = null;
		ads.Clear();
		
		foreach (object ad in adsArray)
		{
			string productID = Convert.ToString(ad);
			
			Dictionary<string,object> thisProduct;
			if (productID.CompareTo(appID) != 0 && allProductsDict.TryGetValue(productID, out thisProduct))
			{
				if (thisProduct.ContainsKey(appInstalledKey)) continue; // ignore installed products
				
				ads.Add(thisProduct);

				string thisAdImage, thisAdURL;
				if (thisProduct.TryGetValue(adImageKey, out thisAdImage) && thisProduct.TryGetValue(adURLKey, out thisAdURL))
				{
					if (Debug.isDebugBuild && debugOutput) Debug.Log("DramemexConfig:ParseAdFile: Ad image: " + thisAdImage + ", URL: " + thisAdURL);
				}
				else if (Debug.isDebugBuild && debugOutput) Debug.Log("DramemexConfig:ParseAdFile: Invalid ad!");
			}
		}
	}
	
	private void PrepareAd()
	{	
		if (ads.Count <= 0) return;
		if (loadingAdImage || adImage != null || SaveDataScript.instance.GetNoAds()) return;
		
		// start with the saved ad index number
		int index = Mathf.Clamp(PlayerPrefs.GetInt("StartupAdIndex", 0), 0, ads.Count - 1);
		
		object ignoreThis;
		bool hasOtherApps = false;
		
		// go through each ad in this order and use the first where the image has been downloaded already and the ad isn't for this product
		for (int i=0; i < ads.Count; i++)
		{
			if (ads[index].TryGetValue(downloadedKey, out ignoreThis) && ads[index] != thisProductDict) 
			{
				hasOtherApps = true;
				break;
			}
			
			index++;
			if (index >= ads.Count) index = 0;
		}

		if (!hasOtherApps) return;
		
		PlayerPrefs.SetInt("StartupAdIndex", index);

		string adFile;
		if (ads[index].TryGetValue(adImageKey, out adFile))
		{			
			adProduct = ads[index];
			
			if (GameControllerScript.instance != null && GameControllerScript.instance.globalPanelScript != null) GameControllerScript.instance.globalPanelScript.NewAdChosen(adProduct);
			
			loadingAdImage = true;
				
			string adURLTemp;
			ads[index].TryGetValue(adURLKey, out adURLTemp);
			adURL = adURLTemp;
			
			string adInfoTextTemp = null;
			ads[index].TryGetValue(startupInfoTextKey, out adInfoTextTemp);
			adInfoText = adInfoTextTemp;
			
			BackgroundLoadManagerScript.instance.UnloadFile(adFile);
			BackgroundLoadManagerScript.instance.LoadFile(adFile, OnAdImageLoaded);
		}
	}
	
	private void StartAdDownloading()
	{
		// only download one startup ad per play session
		if (hasDownloadedAdThisSession || SaveDataScript.instance.GetNoAds()) return;

		foreach (Dictionary<string,object> ad in ads)
		{
			string startupAdFile;
			object obj;
			if (ad.TryGetValue(adImageKey, out startupAdFile) && !ad.TryGetValue(downloadedKey, out obj) && !ad.TryGetValue(downloadFailedKey, out obj))
			{
				DownloadManagerScript.instance.AddToQueue(startupAdFile, OnAdImageDownload, 60f, false);
				hasDownloadedAdThisSession = true;
				break;
			}
		}
	}
	
	public void OnAdImageDownload(string file, bool success)
	{
		if (success)
		{			
			// if this file isn't recorded at all for any ad then dont do anything
			// if record is found then mark downloaded
			
			foreach (Dictionary<string,object> ad in ads)
			{
				string startupAdFile;
				if (ad.TryGetValue(adImageKey, out startupAdFile) && startupAdFile.CompareTo(file) == 0 && !ad.ContainsKey(downloadedKey))
				{
					ad.Add(downloadedKey, true);
				}
			}
		}
		else
		{
			// mark file as a failed download so that it wont try to download again
			foreach (Dictionary<string,object> ad in ads)
			{
				string startupAdFile;
				if (ad.TryGetValue(adImageKey, out startupAdFile) && startupAdFile.CompareTo(file) == 0 && !ad.ContainsKey(downloadedKey))
				{
					ad.Add(downloadFailedKey, true);
				}
			}
			
			DownloadManagerScript.instance.RemoveFromQueue(file);
		}
	}
	
	private void OnAdImageLoaded(string file, bool success)
	{
		loadingAdImage = false;
		
		if (success)
		{
			DateTime lastModified;
			WWW data = BackgroundLoadManagerScript.instance.GetFileData(file, out lastModified);
			
			adImage = data.texture;
		}
	}

	public bool AdReadyToDisplay()
	{
		return (adImage != null && !SaveDataScript.instance.GetNoAds());
	}

	public void AdvanceAd()
	{	
		int index = PlayerPrefs.GetInt("StartupAdIndex", 0) + 1;
		if (index >= ads.Count) index = 0;
		PlayerPrefs.SetInt("StartupAdIndex", index);
	}
	
	public bool BannerAdsEnabled()
	{
		if (thisProductDict != null)
		{
			object o;
			if (thisProductDict.TryGetValue<object>(disableBannerAdsKey, out o)) return !Convert.ToBoolean(o); 
		}
		return true; // default value
	}
	
	public bool BannersOnFirstPlay()
	{
		if (thisProductDict != null)
		{
			object o;
			if (thisProductDict.TryGetValue<object>(bannersOnFirstPlayKey, out o)) return Convert.ToBoolean(o); 
		}
		return defaultBannerOnFirstPlay; // default value
	}
	
	public int AdInterval()
	{
		if (thisProductDict != null)
		{
			object o;
			if (thisProductDict.TryGetValue<object>(adIntervalKey, out o)) return Convert.ToInt32(o); 
		}
		return defaultAdInterval; // default value
	}
	
	public bool VideoAdsEnabled()
	{
		if (thisProductDict != null)
		{
			object o;
			if (thisProductDict.TryGetValue<object>(disableVideoAdsKey, out o)) return !Convert.ToBoolean(o); 
		}
		return defaultVideoEnabled; // default value
	}
	
	public bool InterstitialAdsEnabled()
	{
		if (thisProductDict != null)
		{
			object o;
			if (thisProductDict.TryGetValue<object>(disableInterstitialAdsKey, out o)) return !Convert.ToBoolean(o); 
		}
		return true; // default value
	}
	
	public bool ChristmasCountdownSupport()
	{
		if (thisProductDict != null)
		{
			object o;
			if (thisProductDict.TryGetValue<object>(supportChristmasCountdownKey, out o)) return Convert.ToBoolean(o); 
		}
		if (ConfigCommonScript.instance != null) return ConfigCommonScript.instance.supportChristmasCountdown;
		return false; // default value
	}
	
	public bool IsDramemexButtonEnabled()
	{
		if (thisProductDict != null)
		{
			object o;
			if (thisProductDict.TryGetValue<object>(enableDramemexButtonKey, out o)) return Convert.ToBoolean(o); 
		}
		if (ConfigCommonScript.instance != null) return ConfigCommonScript.instance.enableDramemexButton;
		return false; // default value
	}
	
	public int TokenMultiplier()
	{
		if (!IsConfigFileInDate()) return 1; // dont give bonus tokens unless config file was updated today
		
		if (thisProductDict != null)
		{
			object o;
			if (thisProductDict.TryGetValue<object>(tokenMultiplierKey, out o)) return Convert.ToInt32(o); 
		}
		return 1; // default value
	}
	
	public int VideoReward()
	{
		if (thisProductDict != null)
		{
			object o;
			if (thisProductDict.TryGetValue<object>(videoRewardKey, out o)) return Convert.ToInt32(o); 
		}
		return AdControllerScript.instance.rewardForVideoAd; // default value
	}
	
	public int TokensForContinue()
	{
		if (thisProductDict != null)
		{
			object o;
			if (thisProductDict.TryGetValue<object>(tokensForContinueKey, out o)) return Convert.ToInt32(o); 
		}
		
		return ConfigCommonScript.instance.defaultTokensForContinue; // default value
	}
	
	public string InfluenceNetworkID()
	{
		if (thisProductDict != null)
		{
			string s;
			if (thisProductDict.TryGetValue(influenceNetworkIDKey, out s)) return s; 
		}

		return null; // default value
	}
	
	public string InfluenceOfferID()
	{
		if (thisProductDict != null)
		{
			string s;
			if (thisProductDict.TryGetValue(influenceOfferIDKey, out s)) return s; 
		}

		return null; // default value
	}
	
	public string InfluenceURL()
	{
		if (thisProductDict != null)
		{
			string s;
			if (thisProductDict.TryGetValue(influenceURLKey, out s)) return s; 
		}

		return "http://engage-postbacks.influencemobile.com/api/v1/postbacks/global"; // default value
	}
	
	public string InfluenceTimeStampFormat()
	{
		if (thisProductDict != null)
		{
			string s;
			if (thisProductDict.TryGetValue(influenceTimeStampFormatKey, out s)) return s; 
		}

		return "yyyy-MM-dd HH:mm:ss.fff"; // default value
	}
	
	
	public bool IsProductInstalled(Dictionary<string,object> product)
	{
		bool result = false;
		
		#if UNITY_ANDROID && !UNITY_EDITOR
		
		string bundleID;
		if (product.TryGetValue(bundleIDKey, out bundleID))
		{
			if (!String.IsNullOrEmpty(bundleID)) 
			{
				AndroidJavaClass classPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		    	AndroidJavaObject activity = classPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		
		    	AndroidJavaClass classNativeLib = new AndroidJavaClass("com.dramemexltd.unityandroidnativelib.UnityAndroidNativeLib");
		    	result = classNativeLib.CallStatic<bool>("IsPackageInstalled", bundleID, activity);
		    	
		    	classPlayer.Dispose();
		    	activity.Dispose();
		    	classNativeLib.Dispose();
		    }
		}
		
		#endif
		
		return result;
	}
	
	public void LaunchProduct(Dictionary<string,object> product)
	{
		if (IsProductInstalled(product))
		{
			string bundleID;
			if (product.TryGetValue(bundleIDKey, out bundleID))
			{
				if (!String.IsNullOrEmpty(bundleID)) 
				{
					AndroidJavaClass classPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			    	AndroidJavaObject activity = classPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			
			    	AndroidJavaClass classNativeLib = new AndroidJavaClass("com.dramemexltd.unityandroidnativelib.UnityAndroidNativeLib");
			    	classNativeLib.CallStatic<bool>("LaunchPackage", bundleID, activity);
			    	
			    	classPlayer.Dispose();
			    	activity.Dispose();
			    	classNativeLib.Dispose();
			    }
			}
		}
		else
		{
			string appURL;
			if (product.TryGetValue(urlKey, out appURL))
			{
				Application.OpenURL(appURL);
				FlurryControllerScript.instance.LogEventWithParameters("BannerLink", "URL", appURL);
			}
		}
	}
	
	public Dictionary<string,object> GetAllProducts()
	{
		return allProductsDict;
	}
	
	public int AnyTokenSpecialsInOtherGames()
	{
		// uses stats from json file, must be careful because a streamer could use an old json file to claim tokens repeatedly on each play-through / session
		// if there is no config file then assume that no other games have token specials going on
		if (!IsConfigFileInDate()) return 0;
		
		return tokenSpecialsInOtherGames;
	}
	
	public int AnyNotificationsInOtherGames()
	{
		// if there is no config file then assume that no other games have notifications going on
		if (!IsConfigFileInDate()) return 0;
		
		return notificationInOtherGames;
	}

	public Dictionary<string,object> GetCurrentAdProduct()
	{
		return adProduct;
	}
	
	private enum EState
	{
		Opening,
		Open,
		Closing,
		Closed
	}
}
