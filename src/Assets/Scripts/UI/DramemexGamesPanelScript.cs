using UnityEngine;
using System.Collections.Generic;

//	DramemexGamesPanelScript:
/// <summary>
///  All panel scripts should derive from PanelScript.
///  PanelScript provides state and consequent animation for panel.
///  It also holds a list of UIBarSlider elements for binding buttons
///  and a list of Panel Scripts for open order.
/// </summary>
public class DramemexGamesPanelScript : PanelScript
{
	/// <summary>
	/// Main bar.
	/// This usually contains the most important buttons.
	/// </summary>
	public UIBarSliderScript mainBar;
	/// <summary>
	/// Options bar.
	/// This usually contains some secondary buttons.
	/// </summary>
	public UIBarSliderScript optionsBar;

	public GameItemScript gameItemPrefab;

	public UIScrollView	scrollView;

	public float itemOffsetY = 247.0f;

	List<GameItemScript> items = new List<GameItemScript>();

	const string bannerImageKey = "bannerimage";


	/// <summary>
	/// Singleton
	/// </summary>
	public static DramemexGamesPanelScript instance { get; private set; }

	/// <summary>
	/// Duplicates destroy themselves. The list is built from products already known here and
	/// rebuilt later through PopulateGames.
	/// </summary>
	void Awake ()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		
		instance = this;

		Dictionary<string, object> productList = DramemexConfigControllerScript.instance.GetAllProducts();
		if(productList!=null)
			PopulateGames(productList);
	}

	/// <summary>
	/// Bars are registered before base.Start so the base class sees them when it initializes.
	/// </summary>
	public override void Start ()
	{
		// add this bar as a bar to animate
		allBars.Add(mainBar);
		allBars.Add(optionsBar);
		// add this bar to the open order for next back button
		openOrder.Add(mainBar);
		openOrder.Add(optionsBar);
		
		// call base class
		base.Start ();
	}

	public override void Open()
	{

		// An empty list means no products were loaded yet, so loading is requested again.
		if(items.Count <= 0)
		{
			// initialize back, not currently loaded
			SocialControllerScript.instance.OpenDramemexGames();
		}

		base.Open ();
		
		// Flurry event
		FlurryControllerScript.instance.LogEvent("ClickedDramemexBadge");

		scrollView.ResetPosition();
		
		DramemexConfigControllerScript.instance.CheckForInstalled ();
	}

	/// <summary>
	/// Rebuilds from scratch. Skips this app's own id and products without a banner image. Shown
	/// items are stacked itemOffsetY apart in key order, and count rises only for shown items, e.g.
	/// the third shown sits at y = 494.
	/// </summary>
	public void	PopulateGames(Dictionary<string, object> products)
	{
		foreach(GameItemScript item in items)
		{
			Destroy(item.gameObject);
		}
		items.Clear();

		if(ConfigCommonScript.instance == null)
			return;

		int count = 0;
		foreach(string productKey in products.Keys)
		{
			if(productKey.CompareTo(DramemexConfigControllerScript.instance.appID) == 0)
				// if this app is the same, don't bother showing it
				continue;
			object productObj;
			if(!products.TryGetValue(productKey, out productObj))
				continue;

			Dictionary<string, object> product = productObj as Dictionary<string,object>;

			object imageObj;
			if(!product.TryGetValue(bannerImageKey, out imageObj))
				continue;

			GameItemScript newItem = Instantiate(gameItemPrefab);
			newItem.transform.SetParent(scrollView.transform);
			newItem.transform.localScale = Vector3.one;
			newItem.transform.localPosition = new Vector3(0.0f, itemOffsetY*count, 0.0f);

			newItem.Setup(product);
			items.Add(newItem);

			++count;
		}

	}
	
	public void OnRestoreIAPPress()
	{
		// Presses are ignored unless the panel is in the Open state.
		if (GetPanelState() != EState.Open)
						return;

		SFXControllerScript.instance.PlaySound(ESound.Click);
		
		IAPControllerScript.instance.RestorePurchases ();
	}
	
	public void OnExitShopPress()
	{
		if (GetPanelState() != EState.Open)
			return;

		// handle button press
		SFXControllerScript.instance.PlaySound(ESound.Click);
		
		GameControllerScript.instance.PopState ();
	}
	
	public void OnFacebookPress()
	{
		if (GetPanelState() != EState.Open)
			return;

		// handle button press
		SFXControllerScript.instance.PlaySound(ESound.Click);
		
		SocialControllerScript.instance.OpenFacebook ();
	}
	
	public void OnTwitterPress()
	{
		if (GetPanelState() != EState.Open)
			return;

		// handle button press
		SFXControllerScript.instance.PlaySound(ESound.Click);
		
		SocialControllerScript.instance.OpenTwitter ();
	}

	public void	SelectItem(Dictionary<string,object> product)
	{
		DramemexConfigControllerScript.instance.LaunchProduct(product);
	}

	/// <summary>
	/// True once at least one game item has been created.
	/// </summary>
	public bool	IsReady()
	{
		return (items.Count > 0 );
	}
}
