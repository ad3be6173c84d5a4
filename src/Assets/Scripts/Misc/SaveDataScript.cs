using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;
using Prime31;
using UnityEngine.SceneManagement;

//	SaveDataScript:
/// <summary>
///  Maintains a key-value store of game data.
///  To change or access a value's local version, use PlayerPrefs.
///  To attempt to upload new score data online (all data produced after login), 
///  call SaveDataScript.Save() after setting the data.
///  To access the latest online data, call LoadCloudData and expect to see new
///  data reflected in the local data set.
///  Data synchronization algorithm is that the end result will be both systems
///  have the highest version of the data between the local and online stores.
///  At all times, data queried from the key-value store will be determined to 
///  be the highest of the two versions.
/// </summary>
public class SaveDataScript : MonoBehaviour 
{
	public bool	debugOutput = false;

	public int	numberOfCommonScenes = 2;

	//keep track of name / value pairs that need to be stored to the cloud
	Dictionary<string, int> cloudDictionary = new Dictionary<string, int>();
	bool requestSave = false;

	// cloud save
	const string snapshotName = "cloudsyncdata";

	// singleton
	public static SaveDataScript instance { get; private set; }

	/// <summary>
	/// Only the first instance survives and persists across scene loads. Later copies destroy
	/// themselves before loading, so LoadData runs once.
	/// </summary>
	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		
		instance = this;

		requestSave = false;
		
		DontDestroyOnLoad(gameObject);

		LoadData();
	}

	/// <summary>
	/// Handlers are added on every enable and removed on disable, so a disabled instance receives
	/// no snapshot callbacks.
	/// </summary>
	void OnEnable()
	{
		GPGManager.loadSnapshotSucceededEvent += LoadSnapshotSucceededEvent;
		GPGManager.loadSnapshotFailedEvent += LoadSnapshotFailedEvent;	
		GPGManager.saveSnapshotSucceededEvent += SaveSnapshotSucceededEvent;	
		GPGManager.saveSnapshotFailedEvent += SaveSnapshotFailedEvent;	
	}

	void OnDisable()
	{
		GPGManager.loadSnapshotSucceededEvent -= LoadSnapshotSucceededEvent;
		GPGManager.loadSnapshotFailedEvent -= LoadSnapshotFailedEvent;	
		GPGManager.saveSnapshotSucceededEvent -= SaveSnapshotSucceededEvent;	
		GPGManager.saveSnapshotFailedEvent -= SaveSnapshotFailedEvent;	
	}
	
	/// <summary>
	/// Save only sets a flag. The actual write happens here, at most once per frame, however many
	/// Save calls came before.
	/// </summary>
	void Update()
	{
		if (requestSave)
		{
			requestSave = false;
			
			InternalSave();
		}
	}

	/// <summary>
	/// Wipes all local prefs and pending cloud values. Deletes the snapshot only when signed in,
	/// then saves at once instead of waiting for Update.
	/// </summary>
	public void ResetSaveProgress()
	{
		PlayerPrefs.DeleteAll();

		cloudDictionary.Clear();
		
		// clear the cloud
		if(SocialControllerScript.instance.authenticated)
			PlayGameServices.deleteSnapshot( snapshotName );

		InternalSave(); //do a save so the prefs can be used normally until cloud syncs
	}

	void LoadData()
	{
		// A WipeSave value of 1 forces a full reset on startup. DeleteAll also clears WipeSave, so
		// the reset happens once.
		if(PlayerPrefs.GetInt("WipeSave", 0) == 1)
			ResetSaveProgress();
		
		//load local store with whatever value is in prefs.
		SyncCloudDictionaryWithPrefs();
	}
	
	/// <summary>
	/// Pushes current prefs into cloudDictionary through the setters, which only ever raise cloud
	/// values. Only owned items are copied; unowned ones stay absent and count as 0.
	/// </summary>
	void
	SyncCloudDictionaryWithPrefs()
	{
		//sync all things that have a local->cloud store
		
		//score
		SetScore(GetScore() );
		
		//purchases
		foreach(string item in ConfigCommonScript.instance.ids)
		{
			bool item_en = GetShopPurchaseItem( item	);
			if(item_en)
				SetShopPurchaseItem(item, item_en);
		}
	}
	
	//schedules period cloud-sync
	public void
	LoadCloudData()
	{
		// Does nothing when not signed in. Results arrive later through
		// LoadSnapshotSucceededEvent.
		if(SocialControllerScript.instance.authenticated)
			PlayGameServices.loadSnapshot( snapshotName );
	}

	//schedules immediate cloud save
	public void
	Save()
	{
		requestSave = true;
	}
	
	//Batches data save into one call per frame
	void
	InternalSave()
	{
		//things saved to player prefs won't ever be lost
		PlayerPrefs.Save();

		// send cloud
		if(SocialControllerScript.instance.authenticated)
		{
			//fetch JSON representation of our data dictionary to send in a post request
			string jsonstring = null;
			// A serialization failure only skips the cloud upload; the prefs were already saved
			// above.
			try 
			{
				jsonstring = cloudDictionary.toJson();
			}
			catch
			{
				jsonstring = null;
			}
			
			if(jsonstring != null)
			{
				if(Debug.isDebugBuild)
					Debug.Log ("Saving snapshot data: " + jsonstring);
				
				// save the snapshot
				byte[] save = Encoding.UTF8.GetBytes(jsonstring);
				PlayGameServices.saveSnapshot( snapshotName, true, save, "Dramemex Ltd", GPGSnapshotConflictPolicy.LongestPlaytime);
			}
		} // end android social backup
	}

	/// <summary>
	/// For each key the higher of cloud and local wins and is copied to the other side; a missing
	/// value counts as 0. E.g. cloud 120, local 80 sets the pref to 120. Equal values change
	/// nothing.
	/// </summary>
	void CloudKeyValueStoreDidChangeEvent( List<object> keys )
	{
		if(Debug.isDebugBuild)
			Debug.Log ("keyValueStoreDidChangeEvent.  changed keys: ");
		
		// iterate the changed keys. if it is one we are interested in, update the local data
		foreach( object key in keys )
		{
			string keyString = key.ToString();
			
			int value_cloud = 0;
			//need to grab it our cloud copy to ensure we get highest value
			cloudDictionary.TryGetValue(keyString, out value_cloud);
			
			int value_local = PlayerPrefs.GetInt(keyString, 0);
			
			if(value_cloud > value_local)
			{
				//local is lower - sync it up.
				PlayerPrefs.SetInt(keyString, value_cloud);

				if(Debug.isDebugBuild && debugOutput)
					Debug.Log("["+keyString +"] cloud is higher than local "+value_cloud+">"+value_local);
			}
			else
			if(value_local > value_cloud)
			{
				//cloud is lower - sync it up.
				cloudDictionary[keyString] = value_local;

				if(Debug.isDebugBuild && debugOutput)
					Debug.Log("["+keyString +"] local is higher than cloud "+value_local+">"+value_cloud);
			}
			else
			{
				//they're the same, do nothing!
				if(Debug.isDebugBuild && debugOutput)
					Debug.Log("["+keyString +"] same as local "+value_cloud+"="+value_local);
			}
		}
	}
	
	void LoadSnapshotSucceededEvent( GPGSnapshot snapshot )
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log("loadSnapshotSucceededEvent");
			Utils.logObject( snapshot );
		}
		
		// Snapshots no newer than the last applied one are skipped, so the same data isn't merged
		// twice. With no stored time ("0"), any positive timestamp is applied.
		string timestamp = PlayerPrefs.GetString("LastSnapShotTime", "0");
		double timestampDouble = Convert.ToDouble( timestamp );
		if(snapshot.metadata.lastModifiedTimestamp <= timestampDouble )
		{
			return;
		}
		
		string snapshotString = Encoding.UTF8.GetString( snapshot.snapshotData );
		if(Debug.isDebugBuild && debugOutput)
			Debug.Log ("Loading snapshot data: " + snapshotString);
		
		if(!String.IsNullOrEmpty (snapshotString))
		{
			//obtain the dictionary from the string 
			Dictionary<string,object> updateDictionary = null;
			try 
			{
				updateDictionary = snapshotString.dictionaryFromJson();
			}
			catch
			{
				updateDictionary = null;
			}
			
			//populate the key list from the dictionary
			if(updateDictionary != null)
			{
				if(Debug.isDebugBuild && debugOutput)
					Debug.Log ("Dictionary data: "+updateDictionary.Keys.Count);
				
				List<object> keylist = new List<object>();
				// Snapshot values replace cloudDictionary entries outright. The merge below then
				// compares the snapshot against local prefs.
				foreach(string key in updateDictionary.Keys)
				{
					object val;
					if(updateDictionary.TryGetValue(key, out val))
					{
						int intval = Convert.ToInt32(val);
						cloudDictionary[key] = intval;
					}
					
					keylist.Add(key);
				}
				
				if(Debug.isDebugBuild && debugOutput)
					Debug.Log ("Keylist data: "+keylist.Count);
				
				//have the dictionary sync our local data
				CloudKeyValueStoreDidChangeEvent(keylist);
			}
		}
		
		// Recorded even when the snapshot was empty or unparsable, so that snapshot is not
		// processed again.
		PlayerPrefs.SetString("LastSnapShotTime", snapshot.metadata.lastModifiedTimestamp.ToString() );
	}

	void LoadSnapshotFailedEvent( string error )
	{
		if(Debug.isDebugBuild && debugOutput)
			Debug.Log ("loadSnapshotFailedEvent: " + error);
	}
	
	void SaveSnapshotSucceededEvent()
	{
		if(Debug.isDebugBuild && debugOutput)
			Debug.Log ("saveSnapshotSucceededEvent");
	}
	
	void SaveSnapshotFailedEvent( string error )
	{
		if(Debug.isDebugBuild && debugOutput)
			Debug.Log ("saveSnapshotFailedEvent: " + error);
	}

	/// <summary>
	/// The local score is always overwritten, even with a lower value, but the cloud copy only
	/// rises. E.g. local 50, cloud 80: SetScore(30) stores 30 locally and keeps 80 in the cloud
	/// copy.
	/// </summary>
	public void
	SetScore(int value)
	{
		//set local version
		string key = "Score";
		PlayerPrefs.SetInt(key, value);
		
		//get existing cloud value and set if higher
		int upperBound = 0;
		cloudDictionary.TryGetValue(key, out upperBound);
		if(value > upperBound)
		{
			cloudDictionary[key] = value;
		}
	}
	
	//Score is always synced with cloud
	public int
	GetScore()
	{
		//get local version
		string key = "Score";
		return PlayerPrefs.GetInt(key, 0);
	}
	
	
	//
	//ShopItems
	//
	
	public void			SetShopPurchaseItem(string item, bool enable)
	{
		// Values are 0 or 1, so the highest-wins merge never lets sync undo a purchase made on
		// either side.
		string key = "ShopItem"+item;
		int	value = (enable ? 1 : 0);

		// update local data
		PlayerPrefs.SetInt (key, value);
		
		//get existing cloud value and set if higher
		int upperBound = 0;
		cloudDictionary.TryGetValue(key, out upperBound);
		if(value > upperBound)
		{
			cloudDictionary[key] = value;
		}
	}
	
	/// <summary>
	/// Either unlock flag makes every item report owned without touching the stored per-item value.
	/// </summary>
	public bool			GetShopPurchaseItem(string item)
	{
		// check if unlock all items is unlocked
		if(PlayerPrefs.GetInt("UnlockAllItems", 0) == 1)
			return true;
		
		if(ConfigCommonScript.instance != null && 
		   ConfigCommonScript.instance.unlockAllItemsWithNoAds && 
		   GetNoAds() == true)
			return true;
		
		string key = "ShopItem"+item;
		
		// default false
		return ( PlayerPrefs.GetInt(key, 0) == 0 ) ? false : true;
	}

	public void	SetTokens(int value)
	{
		//local is only version
		string key = "Tokens";
		PlayerPrefs.SetInt(key, value);
	}

	/// <summary>
	/// InfiniteTokens makes this report 999 whatever the stored count. Tokens never enter the cloud
	/// dictionary.
	/// </summary>
	public int	GetTokens()
	{
		// secret infinity mode, check if unlock all items is unlocked
		if(PlayerPrefs.GetInt("InfiniteTokens", 0) == 1)
			return 999;

		//local is only version
		string key = "Tokens";

		return PlayerPrefs.GetInt(key, 0);
	}
	
	public void SetActiveItem(string itemID)
	{
		string key = "ActiveItem";
		PlayerPrefs.SetString(key, itemID);	
	}
	
	public string GetActiveItem()
	{
		
		string key = "ActiveItem";
		// An unset or empty ActiveItem falls back to the configured default item.
		string itemKey = PlayerPrefs.GetString(key);
		if(string.IsNullOrEmpty(itemKey))
			itemKey = ConfigCommonScript.instance.defaultItem;

		return itemKey;
	}

	public void 
	SetNoAds(bool enable)
	{
		// Shares the IAPItem prefix, so this is the same value as GetIAPPurchaseItem("0"). IAP
		// flags stay local only.
		string key = "IAPItem0";
		int enval = enable ? 1 : 0;
		PlayerPrefs.SetInt(key, enval);
	}

	public bool
	GetNoAds()
	{
		string key = "IAPItem0";
		return PlayerPrefs.GetInt(key, 0) == 0 ? false : true;	
	}

	public void 
	SetIAPPurchaseItem(string product, bool enable)
	{
		string key = "IAPItem"+product;
		int enval = enable ? 1 : 0;
		PlayerPrefs.SetInt(key, enval);
 	}

	public bool
	GetIAPPurchaseItem(string product)
	{
		// default false
		string key = "IAPItem"+product;
		return PlayerPrefs.GetInt(key, 0) == 0 ? false : true;	
	}
	
	
	//
	//Settings
	//
	
	public bool			AutoSignInGooglePlay()
	{
		// Defaults to on when never set; SFX and music below do the same.
		return PlayerPrefs.GetInt("AutoSignInGooglePlay", 1 ) != 0;
	}

	public void			SetAutoSignInGooglePlay(bool enable)
	{
		PlayerPrefs.SetInt("AutoSignInGooglePlay", enable ? 1 : 0);
	}

	public void
	QueueAchievement(SocialControllerScript.EAchievement achievement, bool enable)
	{
		// Keyed by the enum's integer value, so renumbering the enum loses queued entries.
		PlayerPrefs.SetInt("QueueAchievement"+((int)achievement).ToString(), enable ? 1 : 0);
	}
	
	public bool
	IsAchievementQueued(SocialControllerScript.EAchievement achievement)
	{
		// default false
		return PlayerPrefs.GetInt("QueueAchievement"+((int)achievement).ToString(), 0) != 0;
	}
	
	public bool
	SFXEnabled()
	{
		return( PlayerPrefs.GetInt("SFXEnabled", 1) != 0);
	}
	
	public void
	SetSFXEnabled(bool enabled)
	{
		PlayerPrefs.SetInt("SFXEnabled", enabled ? 1 : 0);
	}
	public bool
	MusicEnabled()
	{
		return( PlayerPrefs.GetInt("MusicEnabled", 1) != 0);
	}
	
	public void
	SetMusicEnabled(bool enabled)
	{
		PlayerPrefs.SetInt("MusicEnabled", enabled ? 1 : 0);
	}

	//get index of last scene, which will be the number of levels
	//make sure to place number of 3d scenes at the end of the scene sequence!
	public int	GetNumberOfLevels()
	{
		//subtract the amount of common scenes before the 3d levels.
		return SceneManager.sceneCountInBuildSettings - numberOfCommonScenes;
	}
	
	//load the level scene asychronously, as well as the splash screen, if not already loaded
	public void
	LoadLevelNumber(int number, bool additive = true)
	{
		// Unloads every loaded level first. An out-of-range number wraps to level 0, and level n
		// is build index numberOfCommonScenes + n. E.g. with 2 common scenes and 7 in the build,
		// there are 5 levels at indices 2 to 6.
		for(int i = 0; i < GetNumberOfLevels(); ++i)
			UnloadLevelNumber(i);

		if(number >= GetNumberOfLevels())
			number = 0;

		// Non-additive loading replaces every loaded scene, the common ones included.
		if(additive)
			SceneManager.LoadSceneAsync(numberOfCommonScenes+number, LoadSceneMode.Additive);
		else
			SceneManager.LoadSceneAsync(numberOfCommonScenes+number);
	}

	//unload the level
	public void
	UnloadLevelNumber(int number)
	{
		// Only loaded scenes are valid, so a level that isn't loaded is skipped.
		if(SceneManager.GetSceneByBuildIndex(numberOfCommonScenes + number).IsValid()	)
			SceneManager.UnloadSceneAsync(numberOfCommonScenes+number);
	}
	
}
