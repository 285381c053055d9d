using System;
using System.Collections.Generic;
using UnityEngine;
using FyberPlugin;

/// <summary>
/// Wraps the Fyber SDK: requests interstitials and rewarded videos and shows them when one is
/// loaded. Interstitials come after every few levels, never before a set level and never once the
/// player has bought anything (meta.adsDisabled); the level count between them is the save's
/// adCounter. Nothing is shown and no callback runs when no ad is loaded, so callers go on by
/// themselves when a Try method returns false.
/// </summary>
public class AdManager : MonoBehaviour {

	public static AdManager ads;

	/// <summary>
	/// Levels below this one never end with an interstitial; the daily (level -1) may.
	/// </summary>
	public int firstLevelWithInterstitials = 5;
	/// <summary>
	/// Level ends counted since the last interstitial before the next one may show.
	/// </summary>
	public int levelEndsBetweenInterstitials = 3;

	HashSet<AdFormat> loadedAds = new HashSet<AdFormat>();
	HashSet<AdFormat> pendingRequests = new HashSet<AdFormat>();

	bool isShowingInterstitial;

	void Awake() {
		ads = this;
	}

	// PUBLIC METHODS

	public bool IsShowingInterstitial {
		get { return isShowingInterstitial; }
	}

	/// <summary>
	/// Loads an ad of the format unless one is loaded or already being requested.
	/// </summary>
	public void RequestAd(AdFormat format) {
		if (format == AdFormat.INTERSTITIAL && AdsDisabled) return;
		if (loadedAds.Contains(format) || pendingRequests.Contains(format)) return;

		pendingRequests.Add(format);
		AdRequester.Request(format, available => OnRequestAnswered(format, available));
	}

	/// <summary>
	/// Called when a level ends (countsAsLevelEnd) and when the no-lives panel is closed on the
	/// puzzle board (not counted). Returns true only if the interstitial shows; onDone then runs
	/// when it closes, and IsShowingInterstitial is true until then.
	/// </summary>
	public bool TryShowInterstitial(int levelNumber, bool countsAsLevelEnd = true, Action onDone = null) {
		if (AdsDisabled) return false;

		int levelEnds = countsAsLevelEnd ? PlayerDataManager.pdm.SaveAdCounterChange(1) : PlayerDataManager.pdm.playerData.meta.adCounter;

		if (levelNumber != -1 && levelNumber < firstLevelWithInterstitials) return false;
		if (levelEnds < levelEndsBetweenInterstitials) return false;

		// The counter is kept, so the next chance shows one as soon as an ad is loaded.
		if (!loadedAds.Remove(AdFormat.INTERSTITIAL)) {
			RequestAd(AdFormat.INTERSTITIAL);
			return false;
		}

		isShowingInterstitial = true;
		AdPlayer.Show(AdFormat.INTERSTITIAL, watchedToEnd => {
			isShowingInterstitial = false;
			PlayerDataManager.pdm.SaveAdCounterReset();
			PlayerDataManager.pdm.SaveInterstitialsWatchedChange(1);
			LordarexAnalytics.Ads.LogInterstitialWatched();

			if (onDone != null) onDone();
		});
		return true;
	}

	/// <summary>
	/// The rewarded video is offered again once its cooldown (rewardedReadyTime, set by NoLivesUI
	/// after a show) has passed; the caller requests the ad after asking.
	/// </summary>
	public bool ShouldShowRewarded() {
		return Lordarex.Utils.GetUnixTimestamp() >= PlayerDataManager.pdm.playerData.rewardedReadyTime;
	}

	/// <summary>
	/// Returns true if the video shows; onRewarded runs only if it is watched to the end.
	/// </summary>
	public bool TryShowRewarded(Action onRewarded) {
		if (!loadedAds.Remove(AdFormat.REWARDED_VIDEO)) {
			RequestAd(AdFormat.REWARDED_VIDEO);
			return false;
		}

		AdPlayer.Show(AdFormat.REWARDED_VIDEO, watchedToEnd => {
			if (!watchedToEnd) return;

			PlayerDataManager.pdm.SaveRewardedsWatchedChange(1);
			LordarexAnalytics.Ads.LogRewardedWatched();

			if (onRewarded != null) onRewarded();
		});
		return true;
	}

	bool AdsDisabled {
		get { return PlayerDataManager.pdm.playerData.meta.adsDisabled; }
	}

	void OnRequestAnswered(AdFormat format, bool available) {
		pendingRequests.Remove(format);

		if (available) {
			loadedAds.Add(format);
		}
	}
}
