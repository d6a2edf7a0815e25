/*
 * Confirms the purchase of one car part and records it on the selected car. Show stores the item
 * index, the collection field name and two optional callbacks, then makes the popup visible and
 * replays its tweens. YesButton checks the player's cash against the price shown in priceLabel and
 * takes the money. It appends the index to the comma-separated string field named by
 * targetCollectionName on the selected car's userCarData, then rebuilds the garage buttons.
 * OnClose receives true from Close and false after a completed purchase.
 */
using UnityEngine;

public class BuyCarPartsPopup : MonoBehaviour 
{
	public UILabel titelLabel;

	public UITexture iconTexture;
	
	public UILabel priceLabel;

	[HideInInspector]
	public string targetCollectionName;

	[HideInInspector]
	public int targetIndex;

	LandScapeCardClickLisener SuccessfulBuyEvent;

	System.Action<bool> OnClose;

	public static BuyCarPartsPopup Instance
	{
		get;
		private set;
	}

	/// <summary>
	/// The first instance becomes the singleton and any later one is destroyed; on both paths Close
	/// runs, so the popup starts hidden until Show is called.
	/// </summary>
	void Awake()
	{
		if(Instance == null)
		{
			Instance = this;
		}
		else
		{
			Debug.LogWarning("There are to or more BuyCarPartsPopup in this scene");
			Close();

			GameObject.Destroy(gameObject);
		}
		Close();
	}
	public void YesButton()
	{
		// The price is read back from the label's text, so priceLabel must already hold a number
		// that float.Parse accepts before YesButton runs.
		if(ScoreManager.Instance.userTotalClassicCash < float.Parse(priceLabel.text))
		{
			 transform.root.GetComponentInChildren<NotEnoughMoneyPopup>().Show();
			Close();
			return;
		}


		ScoreManager.Instance.ClassicCashWithdrawing(float.Parse(priceLabel.text));


		// Reflection reads the string field whose name is in targetCollectionName, so that name
		// must match a string field on userCarData exactly.
		string boughtList = (string)CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex].userCarData.GetType().GetField(targetCollectionName).GetValue(CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex].userCarData);

		// The new index is appended after a comma: a list "1,3" with targetIndex 5 becomes
		// "1,3,5".
		CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex].userCarData.GetType().GetField(targetCollectionName).SetValue(CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex].userCarData, boughtList + "," + targetIndex.ToString()); 

		// Sucsccesfully buy event
		if(SuccessfulBuyEvent != null)
		{
			SuccessfulBuyEvent(targetIndex);	
		}

		// Every item button group is rebuilt so the bought item shows as owned.
		ClassicGarageMenu garageMenu = FindObjectOfType<ClassicGarageMenu>();
		garageMenu.CreateVinlysButtons();
		garageMenu.CreateBodyKitButtons();
		garageMenu.CreateSpoilerButtons();
		garageMenu.CreateRimsButtons();
		garageMenu.UpdateUI();
		
		CloseWithoutRevert();
	}

	void CloseWithoutRevert()
	{
		if(OnClose != null)
		{
			OnClose(false);
		}
		
		gameObject.SetActive(false);
	}
	public void Close()
	{
		if(OnClose != null)
		{
			OnClose(true);
		}
		
		gameObject.SetActive(false);
	}

	public void Show(int itemIndex, string itemCollectionName, LandScapeCardClickLisener SuccessfulMethod = null, System.Action<bool> OnClose = null)
	{
		SuccessfulBuyEvent = SuccessfulMethod;
		targetIndex = itemIndex;
		targetCollectionName = itemCollectionName;
		this.OnClose = OnClose;
		
		gameObject.SetActive(true);
		
		// Each tween is reset to factor 0 before PlayForward, so the opening animation replays
		// from the start on every Show.
		UITweener[] tweners = gameObject.GetComponentsInChildren<UITweener>();
		for(int i = 0; i < tweners.Length; i ++)
		{
			tweners[i].tweenFactor = 0f;
			tweners[i].PlayForward();

		}
	}







}
