// Stand-in for the SponsorPay (Fyber) ad SDK: every call is written to the log, and each request is
// answered at once through the matching event, as the network does in test mode: ads are
// available and a shown ad, video or offer wall closes at once. Before Start, requests fail.
using UnityEngine;

namespace SponsorPay
{
    public delegate void MessageHandler(string message);
    public delegate void AvailabilityHandler(bool available);
    public delegate void CurrencyHandler(SuccessfulCurrencyResponse response);
    public delegate void ErrorHandler(RequestError error);

    public class SuccessfulCurrencyResponse
    {
        public string LatestTransactionId { get; internal set; }
        public double DeltaOfCoins { get; internal set; }
        public string CurrencyId { get; internal set; }
    }

    public class RequestError
    {
        public string Message { get; internal set; }
    }

    public class SponsorPayPlugin
    {
        string appId;
        bool queryCurrency;
        int videosFinished, transactions;

        public event MessageHandler OnNativeExceptionReceived;
        public event AvailabilityHandler OnInterstitialRequestResponseReceived;
        public event MessageHandler OnInterstitialRequestErrorReceived;
        public event MessageHandler OnInterstitialStatusCloseReceived;
        public event MessageHandler OnInterstitialStatusErrorReceived;
        public event AvailabilityHandler OnBrandEngageRequestResponseReceived;
        public event MessageHandler OnBrandEngageRequestErrorReceived;
        public event MessageHandler OnBrandEngageResultReceived;
        public event MessageHandler OnOfferWallResultReceived;
        public event CurrencyHandler OnSuccessfulCurrencyRequestReceived;
        public event ErrorHandler OnDeltaOfCoinsRequestFailed;

        public void EnableLogging(bool enabled)
        {
            // This only logs; SDK logging is not switched on or off.
            Debug.Log("SponsorPay.EnableLogging: " + enabled);
        }

        public void Start(string appId, string userId, string securityToken)
        {
            Debug.Log("SponsorPay.Start: app " + appId + ", user " + userId);
            if (string.IsNullOrEmpty(appId))
            {
                OnNativeExceptionReceived?.Invoke("no app id");
                return;
            }
            this.appId = appId;
        }

        public void RequestInterstitialAds()
        {
            Debug.Log("SponsorPay.RequestInterstitialAds");
            if (appId == null) OnInterstitialRequestErrorReceived?.Invoke("SDK not started");
            else OnInterstitialRequestResponseReceived?.Invoke(true);
        }

        public void ShowInterstitialAd()
        {
            Debug.Log("SponsorPay.ShowInterstitialAd");
            if (appId == null) OnInterstitialStatusErrorReceived?.Invoke("SDK not started");
            else OnInterstitialStatusCloseReceived?.Invoke("CLOSE_FINISHED");
        }

        public void RequestBrandEngageOffers(string currencyId, bool queryVirtualCurrency)
        {
            Debug.Log("SponsorPay.RequestBrandEngageOffers: currency " + currencyId + ", query " + queryVirtualCurrency);
            queryCurrency = queryVirtualCurrency;
            if (appId == null) OnBrandEngageRequestErrorReceived?.Invoke("SDK not started");
            else OnBrandEngageRequestResponseReceived?.Invoke(true);
        }

        /// <summary>The video plays to its end; where the request asked for it, the coins that the
        /// finished videos earned since the last answer are then reported.</summary>
        public void StartBrandEngage()
        {
            Debug.Log("SponsorPay.StartBrandEngage");
            if (appId == null)
            {
                OnBrandEngageResultReceived?.Invoke("ERROR");
                return;
            }
            videosFinished++;
            bool query = queryCurrency;
            OnBrandEngageResultReceived?.Invoke("CLOSE_FINISHED");
            if (!query) return;
            transactions++;
            // Each finished video is worth one coin here, whereas the SDK reports the amount the
            // currency server gives.
            OnSuccessfulCurrencyRequestReceived?.Invoke(new SuccessfulCurrencyResponse
            {
                LatestTransactionId = "transaction-" + transactions,
                DeltaOfCoins = videosFinished,
                CurrencyId = "coins"
            });
            videosFinished = 0;
        }

        public void LaunchOfferWall(string currencyName)
        {
            Debug.Log("SponsorPay.LaunchOfferWall: " + currencyName);
            if (appId == null) OnDeltaOfCoinsRequestFailed?.Invoke(new RequestError { Message = "SDK not started" });
            else OnOfferWallResultReceived?.Invoke("CLOSE_FINISHED");
        }
    }

    public class SponsorPayPluginMonoBehaviour : MonoBehaviour
    {
        static SponsorPayPlugin plugin;

        public static SponsorPayPlugin PluginInstance => plugin ??= new SponsorPayPlugin();
    }
}
