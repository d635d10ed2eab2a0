// Stand-in for the Google Mobile Ads SDK for Unity (GoogleMobileAds.Api): ads load at once, and showing one prints a line and closes it.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static string AppId { get; private set; }

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Only records the id and sets the flag; nothing is fetched or set up, and no other call
        /// in this stub checks IsInitialized.
        /// </summary>
        public static void Initialize(string appId)
        {
            AppId = appId;
            IsInitialized = true;
        }
    }

    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }

        public double Amount { get; set; }
    }

    public class InterstitialAd
    {
        private readonly string adUnitId;
        private bool loaded;
        private bool destroyed;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public event EventHandler<EventArgs> OnAdOpening;

        public event EventHandler<EventArgs> OnAdClosed;

        /// <summary>
        /// OnAdLoaded or OnAdFailedToLoad is raised synchronously before LoadAd returns, whereas
        /// the SDK loads over the network and raises these events later.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            string problem = AdLoading.Problem(request, adUnitId, destroyed);
            if (problem != null)
            {
                loaded = false;
                AdLoading.Raise(OnAdFailedToLoad, this, new AdFailedToLoadEventArgs { Message = problem });
                return;
            }
            loaded = true;
            AdLoading.Raise(OnAdLoaded, this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            // OnAdOpening and OnAdClosed both fire within this call, one right after the other,
            // with nothing shown in between, whereas the SDK raises OnAdClosed only when the user
            // dismisses the ad.
            AdLoading.Raise(OnAdOpening, this, EventArgs.Empty);
            UnityHost.Engine.Print("Interstitial ad shown (" + adUnitId + ")");
            AdLoading.Raise(OnAdClosed, this, EventArgs.Empty);
        }

        public void Destroy()
        {
            destroyed = true;
            loaded = false;
        }
    }

    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd instance;
        private bool loaded;
        private string adUnitId;

        private RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RewardBasedVideoAd();
                }
                return instance;
            }
        }

        public event EventHandler<EventArgs> OnAdLoaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public event EventHandler<EventArgs> OnAdOpening;

        public event EventHandler<EventArgs> OnAdStarted;

        public event EventHandler<Reward> OnAdRewarded;

        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            string problem = AdLoading.Problem(request, adUnitId, false);
            if (problem != null)
            {
                loaded = false;
                AdLoading.Raise(OnAdFailedToLoad, this, new AdFailedToLoadEventArgs { Message = problem });
                return;
            }
            this.adUnitId = adUnitId;
            loaded = true;
            AdLoading.Raise(OnAdLoaded, this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>Plays the loaded video to its end: the viewer is rewarded one coin, then the ad closes.</summary>
        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            AdLoading.Raise(OnAdOpening, this, EventArgs.Empty);
            AdLoading.Raise(OnAdStarted, this, EventArgs.Empty);
            UnityHost.Engine.Print("Rewarded video ad shown (" + adUnitId + ")");
            AdLoading.Raise(OnAdRewarded, this, new Reward { Type = "coins", Amount = 1 });
            AdLoading.Raise(OnAdClosed, this, EventArgs.Empty);
        }
    }

    internal static class AdLoading
    {
        /// <summary>Why a load cannot succeed, or null when it can.</summary>
        public static string Problem(AdRequest request, string adUnitId, bool destroyed)
        {
            if (destroyed)
            {
                return "The ad has been destroyed";
            }
            if (request == null)
            {
                return "No ad request";
            }
            if (string.IsNullOrEmpty(adUnitId))
            {
                return "No ad unit id";
            }
            return null;
        }

        public static void Raise<T>(EventHandler<T> handler, object sender, T args)
        {
            if (handler != null)
            {
                handler(sender, args);
            }
        }
    }
}
