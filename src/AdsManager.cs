/*
 * Wraps the Heyzap ad SDK in static calls. Start initialises it and registers display listeners
 * that turn rewarded and video ad states into the public Action callbacks. The other methods
 * fetch, check or show interstitial, video, rewarded and banner ads. Start must run before any ad
 * is shown, or those callbacks are never raised.
 */
using UnityEngine;
using System;
using Heyzap;

public static class AdsManager {
	
	/// <summary>
	/// Raised when a rewarded ad reports a complete result; the null checks skip events nobody
	/// subscribed to.
	/// </summary>
	public static Action RewardedAdComplete;
	public static Action RewardedAdIncomplete;
	
	public static Action VideoAdComplete;
	public static Action VideoAdError;

	public static void Start () {
		HeyzapAds.Start("YOUR_PUBLISHER_ID", 0);

		// Only the two exact state strings raise a callback; any other state is ignored.
		HZIncentivizedAd.AdDisplayListener rewardedListener = (adState, adTag) => {
			if (adState.Equals("incentivized_result_complete"))
			{
				if (RewardedAdComplete != null)
					RewardedAdComplete ();
			}
			if (adState.Equals("incentivized_result_incomplete"))
			{
				if (RewardedAdIncomplete != null)
					RewardedAdIncomplete ();
			}
		};

		HZIncentivizedAd.SetDisplayListener(rewardedListener);

		// A video that hides, or fails to show, hands on to the video callbacks, which fetch the next.
		HZVideoAd.AdDisplayListener videoListener = (adState, adTag) => {
			if (adState.Equals("hide"))
			{
				if (VideoAdComplete != null)
					VideoAdComplete ();
			}
			if (adState.Equals("failed"))
			{
				if (VideoAdError != null)
					VideoAdError ();
			}
		};

		HZVideoAd.SetDisplayListener(videoListener);
	}

	public static void Debug () {
		HeyzapAds.ShowMediationTestSuite ();
	}

	public static void ShowInterstitial () {
		HZInterstitialAd.Show ();
	}

	public static void FetchVideoAd () {
		HZVideoAd.Fetch ();
	}

	/// <summary>
	/// Shows nothing and raises no callback when no video is loaded, so callers must fetch first
	/// and check IsVideoAdAvailable to know whether it showed.
	/// </summary>
	public static void ShowVideo() {
		if (!HZVideoAd.IsAvailable ())
			return;

		HZVideoAd.Show();
	}

	public static bool IsVideoAdAvailable {
		get { return HZVideoAd.IsAvailable (); }
	}

	public static void FetchRewarded () {
		HZIncentivizedAd.Fetch ();
	}

	public static void ShowRewarded() {
		if (!HZIncentivizedAd.IsAvailable ())
			return;

		HZIncentivizedAd.Show();
	}

	public static bool IsRewardedAdAvailable {
		get { return HZIncentivizedAd.IsAvailable (); }
	}

	public static void ShowBanner () {
		HZBannerShowOptions showOptions = new HZBannerShowOptions();
		showOptions.Position = HZBannerShowOptions.POSITION_BOTTOM;
		HZBannerAd.ShowWithOptions(showOptions);
	}

	public static void RefreshBanner () {

	}
}
