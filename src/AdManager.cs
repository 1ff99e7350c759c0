/*
 * Keeps one AdManager alive across scene loads, shows a bottom banner ad and activates the Play
 * Games social platform. Awake claims the static instance slot or destroys the duplicate game
 * object, and the instance getter falls back to searching the scene. A banner that fails to load
 * is destroyed and requested again 30 seconds later through LeanTween, so retries repeat for as
 * long as loads keep failing.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using GooglePlayGames;

public class AdManager : MonoBehaviour
{
	private BannerView bannerView;
	private InterstitialAd interstitial;

	private static AdManager _instance;
	public static AdManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = GameObject.FindObjectOfType<AdManager>();
				// The lazy path also marks the found object persistent, so it survives scene
				// changes even if the getter runs before Awake.
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
	
	void Awake()
	{
		// The `_instance == this` case covers the getter having found this object before its own
		// Awake ran.
		if (_instance == null || _instance == this)
		{
			_instance = this;
			DontDestroyOnLoad(this);
			RequestBanner();

			// recommended for debugging:
			PlayGamesPlatform.DebugLogEnabled = true;
			// Activate the Google Play Games platform
			PlayGamesPlatform.Activate();
		}
		else
		{
			// A copy from reloading a scene that contains an AdManager is removed, so only the
			// first one stays.
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// A failed load destroys its BannerView, and a new one is requested 30 seconds later.
	/// </summary>
	public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		bannerView.Destroy();
		// The delayed call is tied to this game object.
		LeanTween.delayedCall(gameObject, 30f, RequestBanner);
	}

	private void RequestBanner()
	{
		string adUnitId = "YOUR_BANNER_AD_UNIT_ID";
		bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);
		// Each new BannerView gets its own handler, so every replacement banner retries in the
		// same way.
		bannerView.AdFailedToLoad += HandleAdFailedToLoad;
		bannerView.LoadAd(createAdRequest());
	}
	
	private void RequestInterstitial()
	{
		string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
		interstitial = new InterstitialAd(adUnitId);
		interstitial.LoadAd(createAdRequest());
	}
	
	/// <summary>
	/// The banner and interstitial requests are built with the same test device list.
	/// </summary>
	private AdRequest createAdRequest()
	{
		return new AdRequest.Builder()
			.AddTestDevice("YOUR_TEST_DEVICE_ID_1")
				.AddTestDevice("YOUR_TEST_DEVICE_ID_2")
				.AddTestDevice("YOUR_TEST_DEVICE_ID_3")
				.Build();
	}	
}
