/*
 * Reports gameplay and purchases to Unity Analytics and to the GoogleAnalyticsV4 component on the
 * same object. Awake publishes static handles and configures the tracker. Start subscribes to
 * purchase and level-change events. Each scene load logs a screen view and closes or opens a
 * ModeSession. When the level loaded at a level change is TestLevel, BeforLoadingLevel logs its
 * play time as a timing hit.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;
using Soomla.Store;


/// <summary>
/// Sets up Google Analytics components in the scene and sets a custom app version.
/// </summary>
[Recovery]
public class UnityAnalyticsIntegration : MonoBehaviour
{
	
	
	const string UnityAppID = "YOUR_UNITY_APP_ID";
	GoogleAnalyticsV4 googleAnalytics;
	
	/// <summary>
	/// Set in Awake. The static OnRecovery and SendAddMonetization use it, so they depend on Awake
	/// having run first.
	/// </summary>
	public static GoogleAnalyticsV4 Instance { get; private set; }
	public static UnityAnalyticsIntegration UnityInstance { get; private set; }

	private ModeSession currentSession;
	
	void Awake()
	{
		UnityInstance = this;
		googleAnalytics  = GetComponent<GoogleAnalyticsV4>();
		Instance = googleAnalytics;
		googleAnalytics.bundleVersion =VersionCheck.Version.ToString(4);
		
		googleAnalytics.SetUserIDOverride(SystemInfo.deviceUniqueIdentifier);
		googleAnalytics.logLevel = GoogleAnalyticsV4.DebugMode.ERROR;
		
	}


	void Start ()
	{
		// Runs in Start rather than Awake, after other objects' Awake calls.
		Analytics.SetUserId(GameManager.Instance.UserName);
		
		PaymentHelper.OnMarketPurchase += Purchase;
		LevelChange.OnLevelChanging += BeforLoadingLevel;

	}

	/// <summary>
	/// Looks up the item's shop price and reports it with currency code IRR to both back ends. An
	/// unknown item is reported at a price of 1. In the Iran region the price is multiplied by 10:
	/// a PriceAfterDiscount of 5000 is sent as 50000.
	/// </summary>
	public static void OnRecovery(VirtualItem item, string payLoad, Dictionary<string,string> extra )
	{
		string PriceCurrencyCode = "IRR";
		decimal ConvertedPriceIRR =1;
		ShopPrices.ItemPrices CurrentItem = ShopPrices.GetItemPriceBySoomlaItemID(item.ID);
		if (CurrentItem !=null)
		{
			ConvertedPriceIRR  = Convert.ToDecimal(CurrentItem.PriceAfterDiscount);
			if (CarsDataCollection.Region == ZenvoTor.Region.Iran)
			{
				ConvertedPriceIRR *= 10;
			}
			
		}
		
		Analytics.Transaction(item.ID, ConvertedPriceIRR, PriceCurrencyCode);
		
		
		Instance.LogTransaction(item.ID,  VersionCheck.marketName,Convert.ToDouble(ConvertedPriceIRR), 0, 0, PriceCurrencyCode);
		
	}

	/// <summary>
	/// Sends the given price and currency to both back ends in the same shape as a purchase.
	/// </summary>
	public static void SendAddMonetization(string AdvertiseName, decimal price, string CurrencyCode)
	{
		Analytics.Transaction(AdvertiseName, price, CurrencyCode);
		Instance.LogTransaction(AdvertiseName, VersionCheck.marketName, Convert.ToDouble(price), 0, 0, CurrencyCode);
	}

	void OnLevelWasLoaded (int lvl)
	{
		googleAnalytics.LogScreen(LevelChange.loadedLevelName);
		// The screen view and the session logic take their level names from two different sources,
		// LevelChange and Application.
		ModeSessionJobsOnLevelLoad (Application.loadedLevelName);
	}
	
	public void ReportCareerProgress ()
	{
		string completedMode = "Cop_Completed";
		if (GameManager.Instance.careerGameMode== CareerGameMode.wanted)
		{
			completedMode = "Wanted_Complete";
		}
		// The name is the mode prefix plus the one-based wave. Wanted mode at wave index 2 gives
		// "Wanted_Complete3", otherwise "Cop_Completed3".
		completedMode += GameManager.Instance.CareerModeWaveIndex+1;
		Analytics.CustomEvent (completedMode, new Dictionary<string, object>
        {
            { "completed", true }
        });
	}
	
	/// <summary>
	/// Logs whole seconds since the level loaded, truncated by the cast. The knockout case sets
	/// only custom dimension 2.
	/// </summary>
	void BeforLoadingLevel ()
	{
		if (LevelChange.loadedLevelName == "TestLevel")
		{
			
			if (GameManager.Instance.gameMode==GameMode.Classic)
			{
				googleAnalytics.LogTiming(new TimingHitBuilder().SetCustomDimension(1,GameManager.Instance.classicGameMode.ToString()).SetCustomDimension(2,
				                                                                                                                                            GameManager.Instance.IsTowWayGame?"TwoWay":"OneWay")
				                              .SetTimingCategory("GamePlayTime")
				                              .SetTimingInterval((long)Time.timeSinceLevelLoad)
				                              .SetTimingLabel("ClassicGameMode"));
			}

			else if (GameManager.Instance.gameMode==GameMode.Career)
			{
				googleAnalytics.LogTiming(new TimingHitBuilder().SetCustomDimension(1,GameManager.Instance.careerGameMode.ToString()).SetCustomDimension(2,"Level_" + GameManager.Instance.CareerModeWaveIndex.ToString())
				                              .SetTimingCategory("GamePlayTime")
				                              .SetTimingInterval((long)Time.timeSinceLevelLoad)
				                              .SetTimingLabel("CareerGameMode"));
			}

            else if (GameManager.Instance.gameMode == GameMode.KnockOut)
            {
                googleAnalytics.LogTiming(new TimingHitBuilder().SetCustomDimension(2, "LeagueType_" + GameManager.Instance.KnockoutLeagueType)
                                              .SetTimingCategory("GamePlayTime")
                                              .SetTimingInterval((long)Time.timeSinceLevelLoad)
                                              .SetTimingLabel("KnockOutGameMode"));
            }

		}
		
	}

	void ModeSessionJobsOnLevelLoad (string LoadedLevelName)
	{
		// Menu scenes only close the open session. Mode scenes close it and open a new one, so at
		// most one session is open at a time. Other scene names leave the current session running.
		switch (LoadedLevelName)
		{
		case ModeSession.MainMenu:
		case ModeSession.TurnBasedMenu:
		case ModeSession.CareerGameMode:
		case ModeSession.GameMode:
			EndSession ();
			break;
		case ModeSession.WantedMode:
			EndSession ();
			currentSession = new ModeSession ("Wanted");
			break;
		case ModeSession.CopMode:
			EndSession ();
			currentSession = new ModeSession ("Cop");
			break;
		case ModeSession.FriendPlayMode:
			EndSession ();
			currentSession = new ModeSession ("TurnBased-FriendPlay");
			break;
		case ModeSession.KnouckOutMode:
			EndSession ();
			currentSession = new ModeSession ("Knockout");
			break;
		case ModeSession.ClassicMode:
			EndSession ();
			currentSession = new ModeSession ("Classic");
			break;
		}
	}

	void EndSession ()
	{
		if (currentSession != null)
		{
			currentSession.Submit ();
			// Cleared after submitting so the same session is never sent twice.
			currentSession = null;
		}
	}
	
	void Purchase(PurchasableVirtualItem item, string payLoad, Dictionary<string,string> extra ) 
	{
		// Store purchases go through the same reporting as recovered ones.
		OnRecovery (item, payLoad, extra);
	}

}
