/*
 * Shows a modal alert panel as a single instance. The panel fades in and out through the UIPanel
 * alpha and freezes the game by setting Time.timeScale to 0 while it is shown. Alert fills in the
 * text, shows only the buttons that have callbacks, saves the current time scale and starts
 * FadeOn. Update then moves alpha each frame until the On or Off state is reached. OnTick and
 * OnCross restore the time scale, run their callback and fade the panel out.
 */
using UnityEngine;

public class AlertPanelScript : MonoBehaviour {

	public enum EState {
		Off,
		On,
		FadeOn,
		FadeOff
	}
	public delegate void ButtonCallback();

	public static AlertPanelScript instance {
		get;
		private set;
	}
	public EState state {
		get;
		private set;
	}
	public UILabel title;
	public UILabel description;
	public GameObject tickButton;
	public GameObject crossButton;
	public float fadeSpeed = 1f;

	private float alpha;
	private UIPanel myPanel;
	private ButtonCallback crossCallback;
	private ButtonCallback tickCallback;
	private float previousTimeScale;

	void Awake() {
		if (instance != null) {
			Destroy (gameObject);
			return;
		}
		instance = this;

		// Get components
		myPanel = GetComponent<UIPanel> ();
	}

	// Use this for initialization
	void Start () {
		SetState (EState.Off);
	}
	
	// Update is called once per frame
	void Update () {
		UpdateState ();
		myPanel.alpha = alpha;
	}

	void SetState(EState newState) {
		switch (newState) {
		case EState.Off:
			// Deactivating the object in Off also stops Update. The fade states leave alpha
			// untouched, so a fade starts from the current value.
			gameObject.SetActive (false);
			myPanel.alpha = alpha = 0;
			break;
		case EState.On:
			gameObject.SetActive (true);
			myPanel.alpha = alpha = 1;
			break;
		case EState.FadeOn:
			gameObject.SetActive (true);
			break;
		case EState.FadeOff:
			gameObject.SetActive (true);
			break;
		default:
			break;
		}

		state = newState;
	}

	void UpdateState() {
		switch (state) {
		case EState.Off:
			break;
		case EState.On:
			break;
		case EState.FadeOn:
			// Unscaled time is needed because timeScale is 0 while the panel shows. With fadeSpeed
			// 2, a full fade takes about half a second.
			alpha += Time.unscaledDeltaTime * fadeSpeed;
			if ( alpha >= 1f ) {
				SetState( EState.On );
			}
			break;
		case EState.FadeOff:
			alpha -= Time.unscaledDeltaTime * fadeSpeed;
			if ( alpha <= 0f ) {
				SetState(EState.Off);
			}
			break;
		default:
			break;
		}
	}
	
	public void Alert(string titleText, string descriptionText, ButtonCallback tickCallbackIn, ButtonCallback crossCallbackIn) {
		title.text = titleText;
		description.text = descriptionText;

		title.gameObject.SetActive (true);
		description.gameObject.SetActive (true);

		tickButton.SetActive (tickCallbackIn != null);
		crossButton.SetActive (crossCallbackIn != null);

		tickCallback = tickCallbackIn;
		crossCallback = crossCallbackIn;

		// The time scale is saved only when the panel is hidden or fading out, so a repeat Alert
		// while visible does not store the 0 it set.
		if (state == EState.Off || state == EState.FadeOff) {
			previousTimeScale = Time.timeScale;
		}
		Time.timeScale = 0f;

		SetState (EState.FadeOn);
	}

	public void OnTick() {
		// Presses are ignored until the fade-in completes and during the fade-out, so each
		// callback runs at most once per alert.
		if (state != EState.On) {
			return;
		}
		Time.timeScale = previousTimeScale;

		if(tickCallback != null) {
			tickCallback();
		}

		SetState (EState.FadeOff);
	}

	public void OnCross() {
		if (state != EState.On) {
			return;
		}
		Time.timeScale = previousTimeScale;

		if(crossCallback != null) {
			crossCallback();
		}

		SetState (EState.FadeOff);
	}
}
