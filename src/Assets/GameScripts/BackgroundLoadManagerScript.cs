using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public delegate void LoadCallback(string file, bool success);

public class LoadItem {
	public string file;
	public LoadCallback callback;
	public WWW www;
	public bool loaded;
	public DateTime lastModified;
}

public class BackgroundLoadManagerScript : MonoBehaviour {

	public bool debugOutput = false;

	public static BackgroundLoadManagerScript instance {
		get;
		private set;
	}
	
	private bool loading;
	private List<LoadItem> loadQueue = new List<LoadItem>();
	private LoadItem itemBeingLoaded;
	private string localStorageDir;
	private string wwwFileRoot = "file:///";

	void Awake() {
		// A second copy destroys itself, so the first instance stays the only one.
		if (instance != null) {
			Destroy (gameObject);
			return;
		}
		instance = this;
		
		DontDestroyOnLoad(gameObject);

		localStorageDir = Application.temporaryCachePath + "/";
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// The loading flag is set before the coroutine's first yield, so the next frame sees it
		// and no second request starts.
		if (!loading) {
			LoadItem item = GetNextItemToLoad();
			if ( item != null ) {
				StartCoroutine( StartLoading(item) );
			}
		}
	}

	IEnumerator StartLoading(LoadItem item) {
		loading = true;
		itemBeingLoaded = item;
		if (Debug.isDebugBuild && debugOutput) {
			Debug.Log ("BackgroundLoadManagerScript: Started loading: " + item.file);
		}

		item.www = new WWW(wwwFileRoot + localStorageDir + item.file);

		yield return item.www;
		
		if (string.IsNullOrEmpty(item.www.error))
		{
			if (Debug.isDebugBuild && debugOutput) {
				Debug.Log ("BackgroundLoadManagerScript: Finished loading: " + item.file);
			} 
			item.loaded = true;
			if (item.callback != null) {
				item.callback.Invoke(item.file, true);
			}
		} else {
			if (Debug.isDebugBuild && debugOutput) {
				Debug.Log ("BackgroundLoadManagerScript: Error loading: " + item.file + ", " + item.www.error);
			}
			// A failed item is removed from the queue, so it is not retried every frame and a
			// later LoadFile can queue it again.
			UnloadFile(item.file);
			if (item.callback != null) {
				item.callback.Invoke(item.file, false);
			}
		}
		itemBeingLoaded = null;
		loading = false;
	}

	/// <summary>
	/// Returns the first unloaded item in insertion order, so the queue is served first in, first
	/// out.
	/// </summary>
	LoadItem GetNextItemToLoad() {
		foreach (LoadItem lItem in loadQueue) {
			if ( !lItem.loaded ) {
				return lItem;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns true if the file is already queued or exists on disk, and false otherwise. A repeat
	/// request adds its callback to the pending item, or calls it at once if the file has already
	/// loaded.
	/// </summary>
	public bool LoadFile(string file, LoadCallback callback) {
		LoadItem item = GetItemByFile (file);
		if (item != null) {
			if (callback != null) {
				if(item.loaded) {
					callback.Invoke(file, true);
				} else {
					item.callback += callback;
				}
			}
			return true;
		}
		if (!File.Exists (localStorageDir + file)) {
			return false;
		}
		
		LoadItem loadItem = new LoadItem ();
		loadItem.file = file;
		loadItem.callback = callback;
		loadItem.lastModified = File.GetLastWriteTime(localStorageDir + file);
		loadQueue.Add (loadItem);
		return true;
	}

	public void UnloadFile(string file) {
		LoadItem item = GetItemByFile (file);
		if (item != null) {
			if(item.www != null) {
				item.www.Dispose();
			}
			loadQueue.Remove(item);
		}
	}

	public WWW GetFileData(string file, out DateTime lastModified) {
		LoadItem item = GetItemByFile (file);
		if (item != null && item.loaded) {
			lastModified = item.lastModified;
			return item.www;
		}
		// Today's date is only a placeholder; callers must check for a null result.
		lastModified = DateTime.Today;
		return null;
	}
	
	LoadItem GetItemByFile(string file) {
		foreach ( LoadItem item in loadQueue ) {
			if( item.file.CompareTo( file) == 0 ) {
				return item;
			}
		}
		return null;
	}
	public bool IsLoading() {
		return loading;
	}

	public bool IsLoading(string file) {
		// Only the item currently being fetched counts; use PendingLoad for queued items.
		if (loading && itemBeingLoaded != null && itemBeingLoaded.file.CompareTo (file) == 0) {
			return true;
		}
		return false;
	}

	public bool PendingLoad(string file) {
		LoadItem item = GetItemByFile (file);
		return item != null && !item.loaded;
	}
}
