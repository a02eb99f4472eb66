/*
 * Kept alive across scenes, Start opens a Flurry session and initializes Chartboost before caching
 * interstitials for the home screen, level completion and pause, so they are ready to show later.
 * OnDestroy ends the Flurry session.
 */
using UnityEngine;


public class CPluginManager : MonoBehaviour {
	private string flurryApiKey = "YOUR_FLURRY_API_KEY";
	
		private string playhavenToken 	= string.Empty;
		private string playhavenSecret 	= string.Empty;
	
		private string chartBoostAppId = "YOUR_CHARTBOOST_APP_ID";
		private string chartBoostAppSignature = "YOUR_CHARTBOOST_APP_SIGNATURE";
	
	private void Awake() {
		DontDestroyOnLoad(this);
	}

	// Use this for initialization
	void Start () {
		FlurryAndroid.onStartSession (flurryApiKey, false, false);
		
		ChartboostAndroid.init (chartBoostAppId, chartBoostAppSignature, true);
		
		ChartboostAndroid.cacheInterstitial (CBLocation.HOME_SCREEN);
		ChartboostAndroid.cacheInterstitial (CBLocation.LEVEL_COMPLETE);
		ChartboostAndroid.cacheInterstitial (CBLocation.PAUSE);
	}
	
	private void OnDestroy() {
		FlurryAndroid.onEndSession ();
	}
}
