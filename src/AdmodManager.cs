/*
 * Shows AdMob interstitials between the lobby and a table. Once the client config is loaded it
 * requests one interstitial with the ad unit id for the platform (iosUnitId on iOS and tvOS,
 * androidUnitId elsewhere). ShowInterstitial shows the loaded ad; when the ad closes, the lobby
 * screen that is waiting for it (ListGameManager or ListRoomManager, through onCLoseBanner) is told,
 * and the next interstitial is requested. The SDK may raise its events off the main thread, so they
 * only set flags here and Update acts on them.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdmodManager : MonoBehaviour
{
    public static AdmodManager Instance;

    private static bool isAdsInitialized;
    private InterstitialAd interstitial;
    private bool isAdClosed;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(this);
    }

    void Update()
    {
        if (isAdClosed)
        {
            isAdClosed = false;
            OnInterstitialClosed();
        }
        // The ad unit id comes from the client config, which is fetched after start-up.
        if (interstitial == null && ConfigClientManager.IsInitialized)
        {
            RequestInterstitial();
        }
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
        DestroyInterstitial();
    }

    public bool isInterstitialLoaded()
    {
        return interstitial != null && interstitial.IsLoaded();
    }

    public void ShowInterstitial()
    {
        if (isInterstitialLoaded())
        {
            interstitial.Show();
        }
    }

    /// <summary>Starts the ads SDK once, with this platform's app id from the client config (both ad managers use
    /// it); true on iOS and tvOS, whose ad unit ids the caller then picks.</summary>
    public static bool InitializeAds(ClientConfig config)
    {
        bool isIos = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.tvOS;
        string appId = isIos ? config.iosAppid : config.androidAppid;
        if (!isAdsInitialized && !string.IsNullOrEmpty(appId))
        {
            MobileAds.Initialize(appId);
            isAdsInitialized = true;
        }
        return isIos;
    }

    private void RequestInterstitial()
    {
        ClientConfig config = ConfigClientManager.ClientConfig;
        if (config == null)
        {
            return;
        }
        string adUnitId = InitializeAds(config) ? config.iosUnitId : config.androidUnitId;

        DestroyInterstitial();
        interstitial = new InterstitialAd(adUnitId);
        interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        interstitial.OnAdClosed += HandleOnAdClosed;
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }

    private void DestroyInterstitial()
    {
        if (interstitial != null)
        {
            interstitial.OnAdFailedToLoad -= HandleOnAdFailedToLoad;
            interstitial.OnAdClosed -= HandleOnAdClosed;
            interstitial.Destroy();
            interstitial = null;
        }
    }

    private void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("Interstitial failed to load: " + args.Message);
    }

    private void HandleOnAdClosed(object sender, EventArgs args)
    {
        isAdClosed = true;
    }

    private void OnInterstitialClosed()
    {
        // The lobby screens hold their join request back until the interstitial is gone.
        if (ListGameManager.Instance != null)
        {
            ListGameManager.Instance.onCLoseBanner();
        }
        if (ListRoomManager.Instance != null)
        {
            ListRoomManager.Instance.onCLoseBanner();
        }
        RequestInterstitial();
    }
}
