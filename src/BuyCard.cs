/*
 * Shop card for a money pack. At Start it picks the pack ID for the current career mode, looks the
 * pack up through PaymentHelper, loads price and discount from ShopPrices and fills the labels. A
 * click starts a market purchase. The static OnMarketPurchase event is subscribed in Start and
 * removed in OnDestroy; it calls OnMarketBuy, which credits money through ShopMenuManager only
 * when the bought ID matches this card's ID.
 */
using UnityEngine;
using Soomla.Store;

public class BuyCard : MonoBehaviour
{
	public UILabel PriceLabel;
	public UILabel CountLabel;
	public UILabel DiscountedPriceLabel;
	public UILabel DiscountAmountLabel;
	public GameObject TakhfifObj;
	public UILabel TomanLabel;

	public string Price="1000";

	public string ServerDataKey="pack1";

	public string ItemID="wanted_money_pack1000";
	public string WantedItemID = "wanted_money_pack1000";
	public string CopItemID = "cop_money_pack1000";


	VirtualCurrencyPack pack;
	ShopMenuManager manager;

	float discount;
	float discountedPrice;

	/// <summary>
	/// Setting a different value redraws the labels; setting the same value does nothing.
	/// </summary>
	public float Discount
	{
		get
		{
			return discount;
		}
		set
		{
			if (discount != value)
			{
				discount = value;
				UpdateUI();
			}
		}
	}

	public float DiscountedPrice
	{
		get
		{
			return discountedPrice;
		}
		set
		{
			if (discountedPrice != value)
			{
				discountedPrice = value;
				UpdateUI();
			}
		}
	}

	void Start()
	{
		
		// This must run first, because the pack lookup below uses ItemID; in the other order the
		// inspector ID would be looked up instead of the mode's.
		IdBasedOnMode ();
		manager=GameObject.FindObjectOfType<ShopMenuManager>();
		if(PaymentHelper.GetItemByID(ItemID)!=null){

			pack=PaymentHelper.GetItemByID(ItemID) as VirtualCurrencyPack;
		}
		UpdateFromServer();
		UpdateUI();
		PaymentHelper.OnMarketPurchase+=OnMarketBuy;
	}

	void OnDestroy()
	{
		PaymentHelper.OnMarketPurchase-=OnMarketBuy;
	}

	void OnClick()
	{
		PaymentHelper.BuyItem(ItemID);
	}

	void IdBasedOnMode(){
		ItemID = GameManager.Instance.careerGameMode == CareerGameMode.wanted ? WantedItemID : CopItemID;
	}



	void OnMarketBuy(Soomla.Store.PurchasableVirtualItem item, string payLoad,System.Collections.Generic.Dictionary<string, string> extra )
	{
		print ("Bought sucssess");
		Debug.Log ("Got: "+item.ID);
		Debug.Log ("Expected: "+ItemID);
		// Every subscribed card receives each purchase, so this check lets only the matching card
		// add money.
		if (item.ID==ItemID)
		{
			print ("Bought money");
			// Without a pack object, a fixed 1000 is credited instead of the pack's
			// CurrencyAmount.
			if(pack!=null){
				manager.AddMoney(pack.CurrencyAmount);

			}
			else
				manager.AddMoney (1000);
			
		}
	}

	/// <summary>
	/// Where the list has no "Career", "Packs" or ServerDataKey entry, the inspector price is kept.
	/// </summary>
	void UpdateFromServer(){
		ShopPrices.ItemPrices prices = ShopPrices.Get ("Career", "Packs", ServerDataKey, float.Parse (Price), ItemID);
		Price = prices.Price.ToString();
		// This writes the field, not the property, so nothing is redrawn here; the Discount setter
		// below redraws only if the discount changed, and Start redraws anyway.
		discountedPrice = prices.PriceAfterDiscount;
		Discount = prices.Discount;
	
	}

	void UpdateUI()
	{
		TomanLabel.enabled = true;
		// A discount of 0 or less hides the discount object and shows only the plain price.
		bool isDiscounted = Discount > 0;
		if (isDiscounted)
		{
			TakhfifObj.SetActive(true);
			PriceLabel.text=Price.ToString();
			DiscountedPriceLabel.text = DiscountedPrice.ToString();
			DiscountAmountLabel.text =Discount.ToString()+"%";

		}
		else
		{
			TakhfifObj.SetActive(false);
			PriceLabel.text = Price.ToString();
		}
		PriceLabel.text=Price.ToString();
		if (pack != null)
		
			CountLabel.text = pack.CurrencyAmount.ToString ();
		
	}

   
}
