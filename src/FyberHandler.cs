/*
 * Connects the ad SDK plugin to the game and exposes static calls to request and show
 * interstitials and reward videos and to open the offer wall. Start takes the plugin's shared
 * instance, subscribes the handlers below to its events and then starts it, so the static methods
 * rely on Start having run. Response handlers record ad availability in static flags, errors and
 * results are logged through Analytics, and some close events trigger a new request.
 */
using UnityEngine;
using SponsorPay;

public class FyberHandler : MonoBehaviour {

	[HideInInspector]
	public string AndroidUserId;
	[HideInInspector]
	public string iOSUserId;

	/// <summary>
	/// Set by OnSPInterstitialResponseReceived; true only when the latest interstitial request
	/// reported ads.
	/// </summary>
	public static bool interstitialIsAvailable;
	/// <summary>
	/// Set by OnSPBrandEngageResponseReceived; true only when the latest reward video request
	/// reported offers.
	/// </summary>
	public static bool rewardVideoOfferIsAvailable;
	public static bool offerWallIsAvailable;

	/// <summary>
	/// Shared by every static method here; it stays null until Start assigns it, so static request
	/// or show calls depend on Start having already run on an instance.
	/// </summary>
	public static SponsorPayPlugin sponsorPayPlugin = null;

	public string AndroidAppId = "YOUR_ANDROID_APP_ID";
	public string AndroidSecurityToken = "YOUR_ANDROID_SECURITY_TOKEN";
	public string iOSAppId = "YOUR_IOS_APP_ID";
	public string iOSSecurityToken = "YOUR_IOS_SECURITY_TOKEN";
	
	void Start () 
	{
		sponsorPayPlugin = SponsorPayPluginMonoBehaviour.PluginInstance;
		
		sponsorPayPlugin.EnableLogging(true);
		
		sponsorPayPlugin.OnNativeExceptionReceived += OnNativeExceptionReceivedFromSDK;
		
		sponsorPayPlugin.OnInterstitialRequestResponseReceived += OnSPInterstitialResponseReceived;
		sponsorPayPlugin.OnInterstitialRequestErrorReceived += OnSPInterstitialErrorReceived;
		sponsorPayPlugin.OnInterstitialStatusCloseReceived += OnSPInterstitialStatusCloseReceived;
		sponsorPayPlugin.OnInterstitialStatusErrorReceived += OnSPInterstitialStatusErrorReceived;
		
		sponsorPayPlugin.OnBrandEngageRequestResponseReceived += OnSPBrandEngageResponseReceived;
		sponsorPayPlugin.OnBrandEngageRequestErrorReceived += OnSPBrandEngageErrorReceived;
		sponsorPayPlugin.OnBrandEngageResultReceived += OnMBEResultReceived;
		
		sponsorPayPlugin.OnOfferWallResultReceived += OnOFWResultReceived;
		
		sponsorPayPlugin.OnSuccessfulCurrencyRequestReceived += OnSuccessfulCurrencyRequestReceived;
		sponsorPayPlugin.OnDeltaOfCoinsRequestFailed += OnSPDeltaOfCoinsRequestFailed;
		
		// The event handlers are attached before this call, so responses that arrive from starting
		// the plugin already reach them; only the Android id, user id and token are passed.
		sponsorPayPlugin.Start(AndroidAppId, AndroidUserId, AndroidSecurityToken);
		
	}

	public void OnNativeExceptionReceivedFromSDK (string message)
	{
		Analytics.LogException ("Exception: " + message, "FyberHandler");
	}
	
/** Interstitials **/

	public void OnSPInterstitialResponseReceived (bool adsAvailable)
	{
		if (adsAvailable) 
		{
			interstitialIsAvailable = true;
			Analytics.LogEvent("FyberEvent", "Response", "Ad request successfull");
		} 
		else 
		{
			interstitialIsAvailable = false;
			Analytics.LogEvent("FyberEvent", "Response", "No ads returned");
		}
	}

	public void OnSPInterstitialErrorReceived (string errorMessage)
	{
		Analytics.LogEvent("FyberEvent", "Error", "Interstitial Failed: " + errorMessage);
	}
	
	public void OnSPInterstitialStatusCloseReceived (string closeReason)
	{
		Analytics.LogEvent("FyberEvent", "Response", "Interstitial status closed: " + closeReason);
		
		// A fresh interstitial is requested only when the game is still paused and not over, such
		// as after one shown by the pause button; other closes request nothing.
		if(GameInfo.isPaused && GameInfo.isGameOver == false)
		{
			RequestInterstitial();
		}
	}
	
	public void OnSPInterstitialStatusErrorReceived (string errorMessage)
	{
		Analytics.LogEvent("FyberEvent", "Error", "Interstitial status error: " + errorMessage);
	}
	
/** Reward video **/

	public void OnSPBrandEngageResponseReceived (bool offersAvailable)
	{
		if (offersAvailable) 
		{
			rewardVideoOfferIsAvailable = true;
			Analytics.LogEvent("FyberEvent", "Response", "Brand Engage request successfull");
		}
		else 
		{
			rewardVideoOfferIsAvailable = false;
			Analytics.LogEvent("FyberEvent", "Response", "Brand Engage not available");
		}
	}

	public void OnSPBrandEngageErrorReceived (string message)
	{
		Analytics.LogEvent("FyberEvent", "Error", "Brand Engage error: " + message);
	}

	public static void RequestInterstitial()
	{
		sponsorPayPlugin.RequestInterstitialAds();
		Analytics.LogEvent("FyberEvent", "Request", "Request interstitial ads");
	}

	public static void RequestRewardVideo()
	{
		sponsorPayPlugin.RequestBrandEngageOffers (null, true);
		Analytics.LogEvent("FyberEvent", "Request", "Request reward video");
	}

	public static void ShowInterstitial()
	{
		sponsorPayPlugin.ShowInterstitialAd ();
		Analytics.LogEvent("FyberEvent", "Show", "Show interstitial");
	}

	public static void ShowRewardVideo()
	{
		sponsorPayPlugin.StartBrandEngage ();
		Analytics.LogEvent("FyberEvent", "Show", "Show Reward video");
	}
	
	public void OnMBEResultReceived(string message)
	{	
		// Both CLOSE_FINISHED and CLOSE_ABORTED count as a normal close and request the next
		// reward video; any other message is logged as an error and requests nothing.
		if (message == "CLOSE_FINISHED")
		{
			Analytics.LogEvent("FyberEvent", "Response", "Reward video status closed: " + message);
			RequestRewardVideo();
		}
		else if (message == "CLOSE_ABORTED")
		{
			Analytics.LogEvent("FyberEvent", "Response", "Reward video status closed: " + message);
			RequestRewardVideo();
		}
		else
		{
			Analytics.LogEvent("FyberEvent", "Response", "Reward video status error: " + message);
		}
	}

	public void OnSuccessfulCurrencyRequestReceived (SuccessfulCurrencyResponse response)
	{
		// Records the reward through Analytics.LogTransaction with the transaction id, the coin
		// delta cast to int and the currency id.
		Analytics.LogTransaction(response.LatestTransactionId, "Fyber Rewarded Coins", (int)response.DeltaOfCoins, 0d, 0d, response.CurrencyId);
	}

	public void OnSPDeltaOfCoinsRequestFailed (RequestError error)
	{
		Analytics.LogEvent("FyberEvent", "Error", "Coin request failed with error: " + error.Message);
	}

	/// <summary>
	/// Logs nothing itself; the offer wall's outcome arrives through OnOFWResultReceived,
	/// subscribed in Start.
	/// </summary>
	public static void LaunchOfferWall ()  
	{
		sponsorPayPlugin.LaunchOfferWall (null);
	}

	public void OnOFWResultReceived (string message)
	{
		Analytics.LogEvent("FyberEvent", "Response", "Offer wall status : " + message);
	}
	
	// Update is called once per frame
	void Update () 
	{

	}
}
