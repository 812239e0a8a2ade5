/*
 * Turns a button into an advert that shows and opens an ad texture and URL from IAS_Manager.
 * updateAdvert marks an ad as pending. FixedUpdate then polls the manager every 20 counted steps
 * until setTexture applies a texture, which clears the pending flag. Billboards share
 * targetMaterial, and two static flags record across all instances whether an ad texture has
 * reached it.
 */
using System;
using UnityEngine;

public class MooAdvertButton : MooButton
{
	public bool isBackScreen = false;
	int fixedFrameCount = 0;
	bool adPending = false;
	bool useWideAd = false;
	public string url = StaticBits.moreGamesURL;
	public int backScreenID = 1;
	
	public MeshRenderer altRenderer;

	public bool isBillboard = false;
	public static bool secondMaterialApplied = false;
	public static bool firstMaterialApplied = false;
	public Material sourceMaterial;
	public Material targetMaterial;

	public GameObject hideObjectOnLoad = null;
	
	bool shownIgnoringIASAds = false;
	
	public override void Start() {
		base.Start();
		
		// The source texture is copied onto the shared billboard material only while no ad texture
		// has been applied to it.
		if (isBillboard)
		if (!firstMaterialApplied)
		if (!secondMaterialApplied)
		{
			targetMaterial.mainTexture = sourceMaterial.mainTexture;
		}
	}
	
	public void updateAdvert(bool _useWideAd = false) {
		if (IAS_Manager.Instance != null)
		{
			IAS_Manager.Instance.ResetMainBanners();
		}
		
		adPending = true;
		useWideAd = _useWideAd;
	}
	
	public override void performClick() {
		base.performClick();
		
		if (IAS_Manager.Instance != null)
		{
			if ((isBackScreen && IAS_Manager.Instance.Backscreen_IASReady) || (!isBackScreen && IAS_Manager.Instance.Main_IASReady))
			{
				// The click is logged to IAS only when that slot's ads are ready, and the store
				// link prefix is stripped from the URL. The URL opens in either case.
				IAS_Manager.Instance.IAS_Log.LogEvent ("IAS Clicks", StaticBits.bundleID + " " + (isBackScreen ? "(backscreen)" : "(main)"), url.Replace("https://play.google.com/store/apps/details?id=", string.Empty), 0);
			}
		}
		GoogleAnalytics.LogEvent ("IAS: IAS Ad Clicked: " + url);
		Application.OpenURL (url);
	}

	public void FixedUpdate()
	{
		// When IAS is disabled, every pending ad is dropped; the editor says so once.
		if (Persistent.disableIAS)
		{
			adPending = false;
			if (Persistent.inEditor && !shownIgnoringIASAds)
				Debug.Log("Ignoring IAS ads");
			shownIgnoringIASAds = true;
			return;
		}

		if (IAS_Manager.Instance == null) {
			return;
		}

		// fixedFrameCount advances only past these checks, so the every-20 poll counts ready steps
		// only.
		if ((isBackScreen && !IAS_Manager.Instance.Backscreen_IASReady) || (!isBackScreen && (!IAS_Manager.Instance.Main_IASReady))) {
			return;
		}

		if (adPending) {
			if (fixedFrameCount % 20 == 0) {
				int adID = 1;
				if (isBackScreen)
					adID = backScreenID;

				// Once any billboard has applied an ad, the static flag stops every billboard's
				// pending request.
				if (isBillboard && secondMaterialApplied) {
					// stop applying the texture -> new one will have a genuinely new id!
					adPending = false;
				}
				
				if (adPending) {
					if (IAS_Manager.Instance.GetAdTexture (adID, isBackScreen) != null) {
						url = IAS_Manager.Instance.GetAdURL (adID, isBackScreen);
						setTexture (IAS_Manager.Instance.GetAdTexture (adID, isBackScreen));
					}
				}
			}
		}
		fixedFrameCount++;
	}

	public void applyBillboardMaterial()
	{
	}

	public void setTexture (Texture adTexture) {
		if (adTexture != null) {
			if (hideObjectOnLoad != null)
				hideObjectOnLoad.gameObject.SetActive(false);

			adPending = false;

			Renderer meshRenderer = GetComponent <Renderer>();
			if (isBillboard && renderer != null)
			{
				// The shared material changes on every billboard that uses it.
				targetMaterial.mainTexture = adTexture;
				secondMaterialApplied = true;
			}

			UITexture uiTexture = GetComponent <UITexture>();
			if (meshRenderer != null || uiTexture != null) { // Apply Image to the actual advert
				if (meshRenderer != null) {
					// Renderer.material gives this renderer its own material copy, so only this
					// button changes.
					meshRenderer.material.mainTexture = adTexture;
				} else if (uiTexture != null) {
					uiTexture.mainTexture = adTexture;
				}
				
				// change the size of the button (billboard?) based on the image ratio
				float xRatio = (float)adTexture.width   / (float)Screen.width;
				float yRatio = (float)adTexture.height  / (float)Screen.height;
				// The y scale equals the x scale times this ratio, which is (texture h/w) ×
				// (screen w/h). For example, 512×256 on 1024×768 gives 0.5 and 0.333, so ratio
				// 0.667, and x 3 gives y 2.
				float ratio  = yRatio / xRatio;
				float newx   = this.transform.localScale.x;
				
				if (!useWideAd)
					this.transform.localScale = new Vector3(newx, newx * ratio, 1f); // Scale the button
				
				if (meshRenderer != null)
					meshRenderer.enabled = true; // Show
				else if (uiTexture != null)
					uiTexture.enabled = true; // Show
			}
		} else {
			Debug.LogWarning ("MooAdvertButton: Could not get ad texture on updateAdvert()");
		}
	}
}
