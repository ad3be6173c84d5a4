/*
 * Keeps one persistent downloader that fetches queued files from a server one at a time and stores
 * each in the temporary cache folder. Update starts the first queued item whose retry cooldown has
 * run out; Download fetches it, checks the response and begins an asynchronous write to a
 * ".saving" file, whose completion callback only sets a flag. On a later frame Update calls
 * FinaliseSaveFile, which waits until BackgroundLoadManagerScript is not loading that file, then
 * replaces the real file with the new one. Failed items go to the back of the queue with a
 * cooldown, and each outcome is reported through the item's callback.
 */
using UnityEngine;

using System.IO;

using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Called with the queued file name and whether it was fetched and saved; after a failure the item
/// stays queued, so later attempts report again.
/// </summary>
public delegate void DownloadCallback(string file, bool success);

public class DownloadItem
{
    public string file;
    public DownloadCallback callback;
    public bool bypassHTTPCache;
    /// <summary>
    /// Seconds to wait after a failure before the item may be tried again; timeTillNextRetry counts
    /// this down in Update, and 0 means ready.
    /// </summary>
    public float retryTime;
    public float timeTillNextRetry;
}

public class DownloadManagerScript : MonoBehaviour
{
    public static DownloadManagerScript instance { get; private set; }

    string serverURL;
    string localStorageDir;

    const string savingPostfix = ".saving";

    List<DownloadItem> downloadQueue = new List<DownloadItem>();

    public bool debugOutput;

    /// <summary>
    /// downloading covers the web request and saving covers the write up to finalisation; either
    /// one blocks a new download, so only one item is in process at a time.
    /// </summary>
    bool downloading;
    bool saving;

    /// <summary>
    /// Set by SaveFileComplete from the write callback, so the file move and the item callback run
    /// in Update instead.
    /// </summary>
    bool saveFileComplete;

    DownloadItem itemInProcess;

    void Awake()
    {
        // Only the first instance is kept; later copies destroy their own object, and the kept one
        // survives scene loads.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        if (Debug.isDebugBuild)
        {
            serverURL = "https://www.gamestudio.example/appconfigdebug/";
        }
        else
        {
            serverURL = "https://www.gamestudio.example/appconfig/";
        }

        DontDestroyOnLoad(gameObject);

        localStorageDir = Application.temporaryCachePath + "/";
    }

    void Start()
    {
    }

    void OnDestroy()
    {
        // Closes a write still open when the manager is destroyed.
        if (fileStream != null)
        {
            fileStream.Close();
            fileStream = null;
        }
    }

    void Update()
    {
        if (saveFileComplete)
        {
            // FinaliseSaveFile returns false while the file is being loaded in the background, so
            // saving stays true and it is retried each frame.
            if (FinaliseSaveFile())
            {
                saveFileComplete = false;
                saving = false;
            }
        }

        // Update next retry/cooldown time
        foreach (DownloadItem downloadItem in downloadQueue)
        {
            if (downloadItem.timeTillNextRetry > 0.0f)
            {
                // Unscaled time lets cooldowns run down even when Time.timeScale is 0.
                downloadItem.timeTillNextRetry -= Time.unscaledDeltaTime;

                if (downloadItem.timeTillNextRetry < 0.0f)
                {
                    downloadItem.timeTillNextRetry = 0.0f;
                }
            }
        }

        // Is there something that needs downloading
        if (!saving && !downloading && downloadQueue.Count > 0)
        {
            // Find the first thing that doesn't need a cooldown
            foreach (DownloadItem di in downloadQueue)
            {
                if (di.timeTillNextRetry <= 0.0f)
                {
                    // Items stay in the queue while downloading, so PendingDownload reports true
                    // for them until they finish.
                    StartCoroutine(Download(di));
                    break;
                }
            }
        }
    }

    public void AddToQueue(string file, DownloadCallback downloadCallback, float retryTime = 60.0f, bool bypassHTTPCache = false)
    {
        // Dont add duplicates
        foreach (DownloadItem currDI in downloadQueue)
        {
            // A file already queued is ignored, so the first caller's callback, retry time and
            // cache setting stay in force.
            if (currDI.file.CompareTo(file) == 0)
            {
                return;
            }
        }

        DownloadItem downloadItem = new DownloadItem();
        downloadItem.file = file;
        downloadItem.callback = downloadCallback;
        downloadItem.bypassHTTPCache = bypassHTTPCache;
        downloadItem.retryTime = retryTime;
        downloadItem.timeTillNextRetry = 0.0f;

        if (Debug.isDebugBuild && debugOutput)
        {
            Debug.Log("DownloadManagerScript: AddToQueue: " + file);
        }

        downloadQueue.Add(downloadItem);
    }

    public void RemoveFromQueue(string file)
    {
        if (Debug.isDebugBuild && debugOutput)
        {
            Debug.Log("DownloadManagerScript: RemoveFromQueue: " + file);
        }

        // Find item in download queue
        foreach (DownloadItem di in downloadQueue)
        {
            if (di.file.CompareTo(file) == 0)
            {
                downloadQueue.Remove(di);
                return;
            }
        }
    }

    public bool PendingDownload(string file)
    {
        foreach (DownloadItem di in downloadQueue)
        {
            if (di.file.CompareTo(file) == 0)
            {
                return true;
            }
        }

        return false;
    }

    public string CurrentlyDownloading()
    {
        if (Downloading())
        {
            // The name given is the temporary ".saving" file, not the final one.
            return itemInProcess.file + savingPostfix;
        }
        else
        {
            return null;
        }
    }

    public bool Downloading()
    {
        return downloading || saving;
    }

    // MEMBERS FOR ASYNC DIRECT TO FILE DOWNLOAD:
    public WWW www { get; private set; }
    public FileStream fileStream { get; private set; }

    IEnumerator Download(DownloadItem item)
    {
        bool hasSucceeded = false;
        itemInProcess = item;

        downloading = true;

        // Attempt to bypass HTTP cache if set to
        string url;

        if (item.bypassHTTPCache)
        {
            // A random query value gives each request a new URL, so a cached response is not
            // reused.
            url = serverURL + item.file + "?t=" + RandomExt.Range(int.MinValue, int.MaxValue);
        }
        else
        {
            url = serverURL + item.file;
        }

        // Start downloader
        www = new WWW(url);

        // Wait for download to complete.
        yield return www;

        downloading = false;

        // Check for errors:
        if (string.IsNullOrEmpty(www.error) && IsDownloadedResourceCorrect(item, www))
        {
            saving = true;

            // Writes the file under a temporary name until we actually need it
            try
            {
                // FileMode.Create overwrites any ".saving" file left from an earlier attempt.
                fileStream = File.Open(localStorageDir + item.file + savingPostfix, FileMode.Create);

                // hasSucceeded only means the write has started; its outcome reaches
                // FinaliseSaveFile through EndWriteCallback and the fileStream field.
                fileStream.BeginWrite(www.bytes, 0, www.bytes.Length, EndWriteCallback, this);

                hasSucceeded = true;
            }
            catch
            {
                saving = false;

                hasSucceeded = false;

                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream = null;
                }
            }
        }

        if (!hasSucceeded)
        {
            // Prevents constant downloading between delay
            downloadQueue.Remove(item);
            // Moving the item to the back lets other ready items go first while this one cools
            // down.
            downloadQueue.Add(item);

            item.timeTillNextRetry = item.retryTime;

            if (Debug.isDebugBuild && debugOutput)
            {
                Debug.Log("DownloadManagerScript: OnDownloadFailed: " + item.file);
            }

            // Trigger callback
            if (item.callback != null)
            {
                item.callback(item.file, false);
            }

            // On success www stays alive until FinaliseSaveFile disposes it.
            www.Dispose();
        }

    }

    public void SaveFileComplete()
    {
        saveFileComplete = true;
    }

    bool FinaliseSaveFile()
    {
        if (BackgroundLoadManagerScript.instance.IsLoading(itemInProcess.file))
        {
            // Wait for background to finish loading
            return false;
        }

        bool success = false;

        try
        {
            // A failed write or close leaves the stream here and the file incomplete: keep the core file
            if (fileStream != null)
            {
                fileStream.Dispose();
                fileStream = null;

                throw new IOException("DownloadManagerScript: write failed: " + itemInProcess.file);
            }

            // Delete core file
            if (File.Exists(localStorageDir + itemInProcess.file))
            {
                File.Delete(localStorageDir + itemInProcess.file);
            }

            // Move new one over
            File.Move(localStorageDir + itemInProcess.file + savingPostfix, localStorageDir + itemInProcess.file);

            success = true;
        }
        catch
        {
            success = false;
        }

        // Remove from queue
        downloadQueue.Remove(itemInProcess);

        if (success)
        {
            if (Debug.isDebugBuild && debugOutput)
            {
                Debug.Log("DownloadManagerScript: OnDownloadComplete: " + itemInProcess.file);
            }
        }
        else
        {
            // Save prep failed, add for re-download
            downloadQueue.Add(itemInProcess);

            itemInProcess.timeTillNextRetry = itemInProcess.retryTime;

            if (Debug.isDebugBuild && debugOutput)
            {
                Debug.Log("DownloadManagerScript: OnDownloadFailed: " + itemInProcess.file);
            }
        }

        // Trigger callback
        if (itemInProcess.callback != null)
        {
            itemInProcess.callback(itemInProcess.file, success);
        }

        www.Dispose();

        // True in both outcomes tells Update the save is over, which clears saving and
        // saveFileComplete.
        return true;
    }

    bool IsDownloadedResourceCorrect(DownloadItem item, WWW wwwForDownload)
    {
        // Check url resource was not altered during download
        string urlResource;
        // When the response carries a LOCATION header, its value must contain the file name; for
        // file "a.json", a location ending in "b.json" is rejected.
        if (wwwForDownload.responseHeaders.TryGetValue("LOCATION", out urlResource))
        {
            if (!urlResource.Contains(item.file))
            {
                if (Debug.isDebugBuild && debugOutput)
                {
                    Debug.Log("DownloadManagerScript: Download resource mismatch: " + urlResource + ", doesn't match file: " + item.file);
                }

                return false;
            }
        }

        // Check downloaded file contains data
        if (wwwForDownload.bytes == null || wwwForDownload.bytes.Length <= 0)
        {
            return false;
        }

        // Seems ok...
        return true;
    }

    public static void EndWriteCallback(IAsyncResult asyncResult)
    {
        DownloadManagerScript script = asyncResult.AsyncState as DownloadManagerScript;

        try
        {
            // The script comes from the state object passed to BeginWrite. If EndWrite or Dispose
            // throws, fileStream stays set, which FinaliseSaveFile reads as a failed write;
            // SaveFileComplete runs either way.
            script.fileStream.EndWrite(asyncResult);

            script.fileStream.Dispose();
            script.fileStream = null;
        }
        catch
        {
        }

        script.SaveFileComplete();
    }
}
