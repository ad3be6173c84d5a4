/*
 * Builds and runs the shop screen as a panel. On start it registers its two bars with the base
 * panel and lays out one item for each configured entry. Each frame it shows or enables the
 * restore and no-ads buttons from the purchase controller's state. Button handlers act only while
 * the panel is fully open: they play a click, then hand off to the purchase, social or game
 * controllers. Selecting an item stores it as the active item and returns the game to the title
 * state.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopPanelScript : PanelScript {

  public UIBarSliderScript mainBar;
  public UIBarSliderScript optionsBar;

  public static ShopPanelScript instance {
    get;
    private set;
  }

  public ShopItemScript shopItemPrefab;
  public UIScrollView scrollView;

  public float itemOffsetX = 247.0f;
  public float itemOffsetY = 247.0f;

  public GameObject restoreButton;

  public GameObject noAdsButton;
  private UIButton noAdsSprite;

  List<ShopItemScript> items = new List<ShopItemScript>();

  /// <summary>
  /// Keeps a single instance: a later copy destroys its own object and returns before it caches the
  /// no-ads button component or replaces the static reference.
  /// </summary>
  void Awake() {
    if( instance != null) {
      Destroy(this.gameObject);
      return;
    }
    instance = this;
    if( noAdsButton != null) {
      noAdsSprite = noAdsButton.GetComponent<UIButton>();
    }
  }

  /// <summary>
  /// The bars are added to allBars and openOrder, and the shop is filled, before base.Start runs,
  /// so the base panel sees complete lists; openOrder opens mainBar first, then optionsBar.
  /// </summary>
  public override void Start() {
    // Register bars
    allBars.Add(mainBar);
    allBars.Add(optionsBar);

    // Tell our panel how we want our bars to be opened and closed
    openOrder.Add(mainBar);
    openOrder.Add(optionsBar);


    PopulateShop();

    base.Start();
  }

  /// <summary>
  /// Button visibility is recomputed every frame. While a purchase activity is in progress, both
  /// buttons stay visible but are disabled, so a second request cannot start.
  /// </summary>
  public override void Update() {
    restoreButton.SetActive( IAPControllerScript.instance.RestoreIAPSupported());
    restoreButton.GetComponent<UIButton>().isEnabled = !IAPControllerScript.instance.activityInProgress;

    noAdsButton.SetActive(IAPControllerScript.instance.IsNoAdsAvailable() && !SaveDataScript.instance.GetNoAds());
    noAdsButton.GetComponent<UIButton>().isEnabled = !IAPControllerScript.instance.activityInProgress;

    base.Update();
  }
  
  /// <summary>
  /// The scroll view is reset on every open. Visibility of the no-ads button is set here as well as
  /// in Update, so it is already right on the first frame after opening.
  /// </summary>
  public override void Open() {
    base.Open();

    scrollView.ResetPosition();

    if( noAdsSprite != null && ConfigCommonScript.instance != null && ConfigCommonScript.instance.iapNoAdsImage != null) {
      noAdsSprite.normalSprite2D = ConfigCommonScript.instance.iapNoAdsImage;
    }

    noAdsButton.SetActive(IAPControllerScript.instance.IsNoAdsAvailable() && !SaveDataScript.instance.GetNoAds());
  }

  /// <summary>
  /// Destroys the previous items first, so calling this again rebuilds the list instead of adding
  /// duplicates. If there is no config instance, the shop stays empty.
  /// </summary>
  void PopulateShop() {
    // Destroy items.
    foreach (ShopItemScript item in items) {
      Destroy(item.gameObject);
    }
    items.Clear();

    if( ConfigCommonScript.instance == null) {
      return;
    }

    // Create new item the config.
    for( int i = 0; i < ConfigCommonScript.instance.names.Length; ++i) {
      // An entry counts as linked only if the linkedToIAP array exists, has an element at i, and
      // that element is non-empty. A shorter or null array makes the remaining entries plain token
      // items.
      bool linkedToIAP = ConfigCommonScript.instance.linkedToIAP != null && ConfigCommonScript.instance.linkedToIAP.Length > i && !string.IsNullOrEmpty(ConfigCommonScript.instance.linkedToIAP[i]);

      // Make sure IAP product exists.
      int iapIndex = -1;
      if( linkedToIAP) {
        iapIndex = IAPControllerScript.instance.GetProductIndex( ConfigCommonScript.instance.linkedToIAP[i]);
        // Linked entries whose product the purchase controller does not know are left out. Because
        // the layout uses items.Count rather than i, a skipped entry leaves no gap.
        if( iapIndex < 0) {
          // IAP not available skip this item.
          continue;
        }
      }

      ShopItemScript shopItem = Instantiate( shopItemPrefab);
      shopItem.transform.SetParent( scrollView.transform);
      shopItem.transform.localScale = Vector3.one;
      // Items go in two columns. An even count goes left at -itemOffsetX and an odd count goes
      // right at +itemOffsetX; the row height is itemOffsetY times count/2. With the default
      // offsets, the third created item (count 2) lands at (-247, 247).
      shopItem.transform.localPosition = new Vector3((items.Count & 1) == 0 ? -itemOffsetX : itemOffsetX, itemOffsetY * (items.Count / 2), 0.0f);

      // Linked items take the product id and its consumable flag from the purchase controller,
      // while unlinked items take their price from the config prices array.
      if( linkedToIAP) {
        shopItem.SetupIAP(ConfigCommonScript.instance.names[i],
        ConfigCommonScript.instance.images[i],
        ConfigCommonScript.instance.linkedToIAP[i],
        ConfigCommonScript.instance.ids[i],
        IAPControllerScript.instance.IsProductConsumable(ConfigCommonScript.instance.linkedToIAP[i]));
      }
      else {
        shopItem.Setup(ConfigCommonScript.instance.names[i],
        ConfigCommonScript.instance.images[i],
        ConfigCommonScript.instance.prices[i],
        ConfigCommonScript.instance.ids[i]);
      }

      items.Add(shopItem);
    }
  }

  public void OnRestoreIAPPress() {
    // A press is ignored in any panel state other than Open, so taps while the panel is opening or
    // closing do nothing.
    if( GetPanelState() != EState.Open) {
      return;
    }    
    SFXControllerScript.instance.PlaySound( ESound.Click);
    IAPControllerScript.instance.RestorePurchases();
  }

  public void OnExitShopPress() {
    if( GetPanelState() != EState.Open) {
      return;
    }    
    SFXControllerScript.instance.PlaySound( ESound.Click);
    GameControllerScript.instance.PopState();
  }

  public void OnFacebookPress() {
    if( GetPanelState() != EState.Open) {
      return;
    }    
    SFXControllerScript.instance.PlaySound( ESound.Click);
    SocialControllerScript.instance.OpenFacebook();
  }

  public void OnTwitterPress() {
    if( GetPanelState() != EState.Open) {
      return;
    }    
    SFXControllerScript.instance.PlaySound( ESound.Click);
    SocialControllerScript.instance.OpenTwitter();
  }

  public void OnNoAds() {
    if( GetPanelState() != EState.Open) {
      return;
    }    
    SFXControllerScript.instance.PlaySound( ESound.Click);
    IAPControllerScript.instance.PurchaseNoAds();
  }

  /// <summary>
  /// This handler does not check the panel state, unlike the button handlers above.
  /// </summary>
  public void SelectItem( string itemID) {
    SaveDataScript.instance.SetActiveItem(itemID);
    GameControllerScript.instance.SetState(EGameState.Title);
  }

  /// <summary>
  /// Returns true as soon as one item is unowned, not a purchase item, and costs no more than the
  /// current token count. With no items, it returns false.
  /// </summary>
  public bool CanIAffordToBuySomething() {
    foreach( ShopItemScript item in items) {
      if( !item.IsOwned() && !item.IsIAP() && SaveDataScript.instance.GetTokens() >= item.Price()) {
        return true;
      }
    }
    return false;
  }
}
