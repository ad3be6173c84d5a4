using UnityEngine;
using System.Collections;
 


/// <summary>
/// The is the callback delegate that all Post methods will use
/// </summary>
/// <param name="context">context object that was passed to the Post method.</param>
/// <param name="success">whether the post succeeded or not.</param>
public delegate void PostCallback(object context, bool success);




/// <summary>
/// Sends one form post at a time and reports the result through PostCallback with the caller's
/// context.
/// </summary>
public class WebBehaviourScript : MonoBehaviour
{
    public bool posting { get; private set; }


    private WWW www;
    private PostCallback callback;
    private object context;


	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
    {
	}



    /// <summary>
    /// Make a post to a url.
    /// </summary>
    /// <param name="url">url on the server</param>
    /// <param name="form">form of data to push, unused if get completed.</param>
    /// <param name="callback">function to call once url has been hit / failed.</param>
    /// <param name="context">context object that will be passed to the function.</param>
    /// <returns></returns>
    public bool Post(string url, WWWForm form, PostCallback callback = null, object context = null)
    {
        // A call made while a post is in flight returns false and never invokes this callback.
        if (this.posting)
        {
            return false;
        }
        
        this.callback = callback;
        this.context = context;

        // In the editor nothing is sent. Success is faked from network reachability, and the
        // callback runs before Post returns.
        if (!Application.isEditor)
        {
            StartCoroutine(PostRoutine(url, form));
        }
        else
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("*Fake* Post success, url: " + url + ", form: " + form.data);
				}

                if (callback != null)
                {
                    callback(context, true);
                }
            }
            else
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("*Fake* Post failed, url: " + url + ", form: " + form.data + ", error: No Network");
                }

                if (callback != null)
                {
                    callback(context, false);
                }
            }
        }

        return true;
    }

    private IEnumerator PostRoutine(string url, WWWForm form)
    {
        // StartCoroutine runs this up to the first yield, so posting is already true when Post
        // returns.
        this.posting = true;

        WWW www = this.www = new WWW(url, form);

        yield return www;

        // Cleared before the callback so the callback can start another Post.
        this.posting = false;

        // Success means the WWW error string is null or empty.
        var success = string.IsNullOrEmpty(www.error);
        if (success)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("Post success, url: " + url + ", form: " + form.data);
			}
        }
        else
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("Post failed, url: " + url + ", form: " + form.data + ", error: " + www.error);
            }
        }

        if (this.callback != null)
        {
            this.callback(this.context, success);
        }

        www.Dispose();
    }
}
