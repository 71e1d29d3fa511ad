// Stand-in for the Chartboost ad service's SDK (there is no ad network here): only what
// Interstitials calls. Every interstitial request fails with NoAdFound on the next frame.
using System;
using UnityEngine;

namespace ChartboostSDK
{
	public class Chartboost : MonoBehaviour
	{
		public static event Action<string, CBImpressionError> didFailToLoadInterstitial;
		public static event Action<string> didDismissInterstitial;

		string location;

		public static void showInterstitial(string location)
		{
			Debug.Log("ad service stand-in: no ad network, interstitial at " + location + " will fail");
			GameObject go = new GameObject("Chartboost");
			go.AddComponent<Chartboost>().location = location;
		}

		void Update()
		{
			Debug.Log("ad service stand-in: " + CBImpressionError.NoAdFound + " at " + location);
			if (didFailToLoadInterstitial != null)
			{
				didFailToLoadInterstitial(location, CBImpressionError.NoAdFound);
			}
			Destroy(gameObject);
		}
	}
}
