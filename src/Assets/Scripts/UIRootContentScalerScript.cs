using UnityEngine;


[ExecuteInEditMode]
public class UIRootContentScalerScript : MonoBehaviour
{
    /// <summary>
    /// Single instance; any later copy destroys its whole GameObject in Awake.
    /// </summary>
    public static UIRootContentScalerScript instance { get; private set; }

    void Awake()
    {
        if (UIRootContentScalerScript.instance != null)
        {
            Destroy(this.gameObject);
            return;
        }

        UIRootContentScalerScript.instance = this;
    }

	// Use this for initialization
	void Start ()
    {
        // Set the width of the UIRoot to match the aspect ratio so we get a consistent scale.
        this.SetNGUIWidth();
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void SetNGUIWidth()
    {
        float aspectRatio = (float)Screen.width / (float)Screen.height;

        int origManualWidth = this.GetComponent<UIRoot>().manualWidth;

        // Example: manualHeight 720 on a 16:9 screen gives 720 × 1.7778 × 1.7778 ≈ 2275.5, floored
        // to 2275.
        this.GetComponent<UIRoot>().manualWidth = Mathf.FloorToInt(this.GetComponent<UIRoot>().manualHeight * aspectRatio * 1.77777777777778f);

        // The root is rescaled only when the width actually changed.
        if (this.GetComponent<UIRoot>().manualWidth != origManualWidth)
        {
            this.GetComponent<UIRoot>().UpdateScale(true);
        }
    }
}
