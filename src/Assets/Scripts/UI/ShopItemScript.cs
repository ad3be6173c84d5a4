using UnityEngine;

//	ShopItemScript:
/// <summary>
///  Represents an item in the shop or in IAP.
/// </summary>
public class ShopItemScript : MonoBehaviour 
{

	//sprite lockout
	public UI2DSprite	backingSprite;
	public UI2DSprite	itemSprite;

	//text and price setup
	public UILabel		itemNameLabel;
	public UILabel		itemPriceLabel;

	//IAP setup
	public UILabel		itemIAPPriceLabel;
	public GameObject	realPurchaseIcon;
	
	//roots - define IAP or SHOP behaviour
	public GameObject	iapRoot;	
	public GameObject	iapLock;
	// darkens everything except the name label and sprite
	public GameObject	iapDarken;		
	
	public GameObject 	shopRoot;
	// darkens everything except the name label and sprite
	public GameObject	shopDarken;	
	public GameObject	shopLock;

	// the green tick, when it is the current item
	public GameObject 	selectedItem;

	int		price;
	string	itemID;
	
	ShopPanelScript shopPanel;

	bool	isIAP;
	string	iapProduct;
	bool	needsIAPPrice;
	bool	consumableIAP;
	UIButton	button;

	/// <summary>
	/// Needs UIDragScrollView and UIButton on the same object. Dragging on the item scrolls the
	/// parent list.
	/// </summary>
	void	Awake()
	{
		GetComponent<UIDragScrollView>().scrollView = GetComponentInParent<UIScrollView>();	

		button = GetComponent<UIButton>();
	}

	// Use this for initialization
	void Start () 
	{
		shopPanel = GetComponentInParent<ShopPanelScript>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// State is recomputed every frame, so changes in tokens, ownership or store availability
		// show without an explicit refresh.
		if(isIAP)
		{
			SetupButtonState();
			// see if we need to update price
			UpdateIAPPrice();
		}
		else
		{
			SetupButtonState();
		}
	}
	
	void
	UpdateIAPPrice()
	{
		// Polls until the store returns a non-empty price, then stops polling.
		if(!needsIAPPrice)
			return;
		
		string formattedPrice = IAPControllerScript.instance.GetFormattedPriceForProduct(iapProduct);
		
		if(!string.IsNullOrEmpty(formattedPrice))
		{
			// don't need it anymore
			needsIAPPrice = false;
			
			// set up
			itemIAPPriceLabel.text = formattedPrice;
		}
	}

	public void
	Setup(string nameIn, Sprite spriteIn, int priceIn, string idIn)
	{
		isIAP = false;

		itemNameLabel.text = nameIn;
		itemSprite.sprite2D = spriteIn;
		price = priceIn;
		itemPriceLabel.text = priceIn.ToString ();
		itemID = idIn;

		itemNameLabel.color = Color.white;
		backingSprite.color = Color.white;

		SetupButtonState();

		string active = SaveDataScript.instance.GetActiveItem();
		// The tick shows only when this id is the saved active item.
		selectedItem.SetActive(active != null && itemID.CompareTo(active) == 0);
	}

	public void
	SetupIAP(string nameIn, Sprite spriteIn, string iapProductIn, string idIn, bool consumable)
	{
		isIAP = true;

		itemNameLabel.text = nameIn;
		itemSprite.sprite2D = spriteIn;
		itemID = idIn;
		iapProduct = iapProductIn;

		// need a price
		needsIAPPrice = true;
		consumableIAP = consumable;

		// IAP items get a fixed gold tint on the name and backing.
		itemNameLabel.color = new Color(0.9372549f, 0.8039216f, 0.2f);
		backingSprite.color = itemNameLabel.color;

		SetupButtonState();
		itemIAPPriceLabel.text = "?";
		selectedItem.SetActive(false);
	}

	void 
	SetupButtonState()
	{
		string active = SaveDataScript.instance.GetActiveItem();
		
		bool isActive = (active != null && itemID.CompareTo(active) == 0);
		
		if(isIAP)
		{
			iapRoot.SetActive(true);
			shopRoot.SetActive(false);

			bool isOwned = IsOwned();

			// Buyable only once the price is known, the store lists the product and no other store
			// activity is running.
			bool available = !needsIAPPrice && IAPControllerScript.instance.IsProductAvailable(iapProduct) && !IAPControllerScript.instance.activityInProgress;
			
			// consumable		
			if(consumableIAP)
			{

				iapLock.SetActive( false );
				iapDarken.SetActive( !available );
				
				itemIAPPriceLabel.gameObject.SetActive ( !needsIAPPrice );

				// always show actual currency
				realPurchaseIcon.SetActive(true);
				
				selectedItem.SetActive(false);
				
				button.isEnabled = available;
			}
			// non-consumable purchase only once
			else
			{
				if(isOwned)
				{
					iapLock.SetActive( false );
					iapDarken.SetActive(false);

					itemIAPPriceLabel.gameObject.SetActive ( false );

					// show hard cash button, or in-game tokens
					realPurchaseIcon.SetActive(false);

					selectedItem.SetActive(true);
					button.isEnabled = false;
				}
				else
				{
					iapLock.SetActive(true);
					itemIAPPriceLabel.gameObject.SetActive ( !needsIAPPrice );
					iapDarken.SetActive(!available);

					realPurchaseIcon.SetActive(true);
					
					selectedItem.SetActive(false);
					
					button.isEnabled = available;
				}
			}
		}
		else
		{
			iapRoot.SetActive(false);
			shopRoot.SetActive(true);
			
			bool isOwned = IsOwned();
			bool affordable = ( SaveDataScript.instance.GetTokens() >= price );

			// by default free default item
			if(isOwned && ConfigCommonScript.instance != null && ConfigCommonScript.instance.tickAllUnlockedItems)
			{
				// With tickAllUnlockedItems, every owned item shows the tick and has its button
				// disabled.
				isActive = true;
			}

			if(isOwned)
			{
				itemPriceLabel.gameObject.SetActive ( false );
				shopLock.SetActive(false);
				shopDarken.SetActive(false);

				selectedItem.SetActive(isActive);
				// The active item's button is off so it cannot be selected again.
				button.isEnabled = !isActive;				
			}
			else
			{
				itemPriceLabel.gameObject.SetActive ( true );
				shopLock.SetActive(true);
				shopDarken.SetActive(!affordable);
				
				selectedItem.SetActive(false);
				button.isEnabled = affordable;
			}
		}
	}

	//handle item selection
	public void
	OnItemSelected()
	{
		if(shopPanel.GetPanelState() != PanelScript.EState.Open)
			return;
		
		SFXControllerScript.instance.PlaySound(ESound.Click);
		
		if(isIAP)
		{
			// purchase available
			if ( !IsOwned() && IAPControllerScript.instance.IsProductAvailable(iapProduct) && !IAPControllerScript.instance.activityInProgress )
			{
				IAPControllerScript.instance.PurchaseItem(iapProduct);
			}
		} 
		else
		{	
			// not owned, purchase
			if(!IsOwned())
			{
				// With too few tokens the press only plays the click sound.
				if( SaveDataScript.instance.GetTokens() >= price)
				{
					//prompt with yes/no purchase
					AlertPanelScript.instance.Alert(itemNameLabel.text, "Do you want to swap "+price+" tokens for this item?",
					                                ConfirmBuy, CancelBuy);
				}
			}
			// set active
			else
			{
				shopPanel.SelectItem(itemID);
				selectedItem.SetActive(true);
			}
		}
	}
	
	public void
	ConfirmBuy()
	{
		// Tokens are checked again because the count may have changed while the prompt was open.
		int tokens = SaveDataScript.instance.GetTokens();
		if(tokens >= price)
		{
			//deduct cost from total
			SaveDataScript.instance.SetTokens(tokens - price);
			//allow item for purchase
			SaveDataScript.instance.SetShopPurchaseItem(itemID, true);
			//disable shoproot
			shopRoot.SetActive( !SaveDataScript.instance.GetShopPurchaseItem(itemID));			
			//select item	
			shopPanel.SelectItem(itemID);
			//set green tick item to active
			selectedItem.SetActive(true);
			//write prefs to disk
			SaveDataScript.instance.Save();

			//Flurry event
			FlurryControllerScript.instance.LogEventWithParameters("ShopBuy", "Item", itemID);
		}
	}
	
	public void
	CancelBuy()
	{
	}

	public bool
	IsOwned()
	{
		// IAP ownership comes only from the local IAP flag. Shop items priced 0 count as owned
		// with no stored purchase.
		if(isIAP)
		{
			return SaveDataScript.instance.GetIAPPurchaseItem(iapProduct);
		}
		else
			// check price as well - free items are always owned
			return price == 0 || SaveDataScript.instance.GetShopPurchaseItem(itemID);
	}

	public int
	Price()
	{
		return price;
	}

	public bool
	IsIAP()
	{
		return isIAP;
	}
}
