// Unity Ads rewarded-video component that RewardAdsManager keeps a reference to; it has no members of its own.
using UnityEngine;

public class UnityRewardedVideoAds : MonoBehaviour
{
}
