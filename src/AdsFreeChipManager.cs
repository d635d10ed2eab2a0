/*
 * Free chips for watching a rewarded video. onRequestAdsReward asks the server how many videos
 * the user may still watch today and loads a video with the ad unit id for the platform (iosVideo
 * on iOS and tvOS, androidVideo elsewhere); the reply arrives in onSetRankInDayAds with the chips
 * per video and the remaining count. A video can be offered while some remain and the user config
 * allows reward videos for the user's VIP level (as FreeChipMain shows its reward-video panel).
 * When a shown video rewards the viewer, the server is told the video was finished, and once it
 * closes the count is asked again and the next video is loaded. The SDK may raise its events off
 * the main thread, so they only set flags here and Update acts on them.
 */
using System;
using UnityEngine;
using Sfs2X.Entities.Data;
using GoogleMobileAds.Api;

public class AdsFreeChipManager : MonoBehaviour
{
    public static AdsFreeChipManager Instance;

    public long MoneyRewardDefault;

    private int totalRemaining;
    private bool isRewarded;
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

        RewardBasedVideoAd rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
    }

    void Update()
    {
        if (isRewarded)
        {
            isRewarded = false;
            ServerConnection.Instance.RewardsVideoFinished();
        }
        if (isAdClosed)
        {
            isAdClosed = false;
            onRequestAdsReward();
        }
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
            RewardBasedVideoAd rewardBasedVideo = RewardBasedVideoAd.Instance;
            rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
        }
    }

    public void onRequestAdsReward()
    {
        ServerConnection.Instance.GetRewardAds();
        RequestRewardBasedVideo();
    }

    public void onSetRankInDayAds(ISFSObject data)
    {
        if (data == null)
        {
            return;
        }
        if (data.ContainsKey("money"))
        {
            MoneyRewardDefault = data.GetLong("money");
        }
        if (data.ContainsKey("totalRemaining"))
        {
            totalRemaining = data.GetShort("totalRemaining");
            if (NoticeFreeChipController.Instance != null)
            {
                NoticeFreeChipController.Instance.onSetTotalFreeChip(totalRemaining);
            }
        }
    }

    public bool isCanGetFreeChipFromAds()
    {
        if (totalRemaining <= 0)
        {
            return false;
        }
        UserConfigEntity userConfig = LobbyManager.Instance.UserConfig;
        if (userConfig != null)
        {
            return userConfig.is_has_rewardvideo && ServerConnection.Instance.GetUserVip() >= userConfig.user_vip_rewardvideo;
        }
        return true;
    }

    public void onShowAdsFreeChip()
    {
        if (!isCanGetFreeChipFromAds())
        {
            return;
        }
        RewardBasedVideoAd rewardBasedVideo = RewardBasedVideoAd.Instance;
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
        }
        else
        {
            RequestRewardBasedVideo();
        }
    }

    public string getMsgViewAds()
    {
        if (isCanGetFreeChipFromAds())
        {
            return string.Format(TextDefined.TEXT_MSG_CAN_GET_ADS, MoneyRewardDefault);
        }
        return TextDefined.TEXT_MSG_MAX_ADS_IN_DAY;
    }

    private void RequestRewardBasedVideo()
    {
        RewardBasedVideoAd rewardBasedVideo = RewardBasedVideoAd.Instance;
        if (rewardBasedVideo.IsLoaded())
        {
            return;
        }
        ClientConfig config = ConfigClientManager.ClientConfig;
        if (config == null)
        {
            return;
        }
        string adUnitId = AdmodManager.InitializeAds(config) ? config.iosVideo : config.androidVideo;
        AdRequest request = new AdRequest.Builder().Build();
        rewardBasedVideo.LoadAd(request, adUnitId);
    }

    private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("Reward video failed to load: " + args.Message);
    }

    private void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        isRewarded = true;
    }

    private void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        isAdClosed = true;
    }
}
