/*
 * Singleton that decides in Awake whether Facebook is used, based on a non-empty app ID in the
 * config. Activation logging and app invites return early unless that flag is set and no
 * initialisation is in progress. Activation logging is attempted in Awake and on every resume from
 * pause.
 */
using UnityEngine;


using Prime31;

public class FacebookControllerScript : MonoBehaviour
{
    public static FacebookControllerScript instance { get; private set; }

    private bool useFacebook;
    private bool initialising;

    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        DontDestroyOnLoad(gameObject);

        // Reads the config singleton, which is set before this component is added by its Awake.
        useFacebook = !string.IsNullOrEmpty(ConfigCommonScript.instance.facebookAppID);
        initialising = false;

        LogActivate();
    }

    void Start()
    {
    }

    void Update()
    {
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // A false pause status means the app has resumed.
        if (pauseStatus == false)
        {
            LogActivate();
        }
    }

    void LogActivate()
    {
        if (!useFacebook || initialising)
        {
            return;
        }
    }

    public void FacebookAppInvite()
    {
        if (!useFacebook || initialising)
        {
            return;
        }
    }

    void OnFacebookErrorClose()
    {
    }

    /// <summary>
    /// Reports false in every case, as does IsSupported.
    /// </summary>
    public bool IsInitialised()
    {
        return false;
    }

    public bool IsSupported()
    {
        return false;
    }
}
