// Stand-in for the advert plugins (AdMob AdHandler/AdmobAd and the IAS cross-promotion manager): no advert is ever ready or served.
using UnityEngine;

public static class AdHandler
{
	public static bool interstitialReady { get { return false; } }

	public static void init(bool testMode) { Debug.Log("Ads: init"); }
	public static void showAdvert(AdmobAd.BannerAdType type) { Debug.Log("Ads: no banner served (" + type + ")"); }
	public static void hideAdvert() { }
	public static void showInterstitial(bool onlyIfReady) { Debug.Log("Ads: no interstitial to show"); }
	public static void showInterstitialIfReady() { Debug.Log("Ads: no interstitial ready"); }
}

public class AdmobAd
{
	public enum BannerAdType { Universal_Banner_320x50, Universal_SmartBanner, Tablets_IAB_Banner_468x60, Tablets_IAB_LeaderBoard_728x90 }
}

// No IAS advert is ever ready, so advert buttons keep their own links and textures.
public class IAS_Manager
{
	public class Logger
	{
		public void LogEvent(string category, string action, string label, int value) { Debug.Log("IAS: " + category + ": " + action + ": " + label); }
	}

	public static IAS_Manager Instance = new IAS_Manager();
	public Logger IAS_Log = new Logger();

	public bool Main_IASReady { get { return false; } }
	public bool Backscreen_IASReady { get { return false; } }

	public Texture GetAdTexture(int adID, bool isBackScreen) { return null; }
	public string GetAdURL(int adID, bool isBackScreen) { return string.Empty; }
	public void ResetMainBanners() { }
	public void ResetBackscreenBanners() { }
}
