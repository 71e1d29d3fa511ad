/*
 * Shows a Chartboost interstitial ad on request. Whether the ad fails to load or is dismissed, the
 * same handler runs. It either loads the scene named when the ad was requested, or fades the
 * screen back in when that name is empty.
 */
using UnityEngine;
using ChartboostSDK;

public class Interstitials : MonoBehaviour {
	private string nextScene;
	
	void OnEnable () {
		Chartboost.didFailToLoadInterstitial += HandleDidFailToLoadInterstitial;
		Chartboost.didDismissInterstitial += HandleDidDismissInterstitial;
	}
	
	void OnDisable () {
		Chartboost.didFailToLoadInterstitial -= HandleDidFailToLoadInterstitial;
		Chartboost.didDismissInterstitial -= HandleDidDismissInterstitial;
	}
	
	void LaunchAds (string scene) {
		nextScene = scene;
		Chartboost.showInterstitial("Default");
	}
	
	void HandleDidFailToLoadInterstitial (string location, CBImpressionError error) {
		AdClosed();
	}
	
	void HandleDidDismissInterstitial (string location) {
		AdClosed();
	}
	
	void AdClosed () {
		// Game over passes an empty scene name, so the player stays in the current scene and the
		// veil fades back from 1 to 0.
		if (nextScene == "") {
			Veil.Instance.Fade(new float[]{1, 0, Veil.Instance.sceneOutFadeTime});
		} else {
			Application.LoadLevel(nextScene);
		}
	}
}
