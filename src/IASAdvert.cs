/*
 * Holds one ad slot. init copies the slot id, image and link from an AdStruct and, if the image
 * URL contains "http", starts a download. When the download ends the ad is marked ready. The image
 * is then copied into an ARGB32 texture, either right away or on the first getTexture call,
 * depending on the static convertOnDemand flag. The conversion runs at most once per instance.
 */
using UnityEngine;
using System.Collections;

public class IASAdvert : MonoBehaviour 
{
	
	
	string slotName = "slot_unassigned";
	string imgurl = "img_unassigned";
    string linkurl = "link_unassigned";
	
	public WWW myLoader = null;
	
	public bool hasConverted = false;
	
	public bool added = false;

    private bool mIsReady = false;

	static public bool convertOnDemand = true;
	
	public Texture2D tempTex = null;
	
	static void quickDebug(string inString)
	{
		
	}
	
	
	IEnumerator DownloadStuff()
	{
		quickDebug( "Slot " + slotName + " Attempting to download url - " + imgurl);
		
		myLoader = new WWW(imgurl);
		yield return myLoader;
		
		// With convertOnDemand true (the default), conversion waits for getTexture.
		if(convertOnDemand == false) convert();
		mIsReady = true;
	}
	
	bool isready()
	{
		return(mIsReady);
	}
	
	public void init( AdStruct inStruct )
	{
		
		parseStruct(inStruct);
		
		if(imgurl.IndexOf("http") > -1 )
		{
			StartCoroutine("DownloadStuff");
		}
	}
	
	public bool doneLoading()
	{
		if(myLoader != null)
		{
			return(myLoader.progress >= 1.0f);
		}
		else
		{
			return(false);
		}
	}
	
	public void parseStruct( AdStruct inStruct )
	{
		slotName = inStruct.slotid;
		imgurl = inStruct.imgurl;
        linkurl = inStruct.adurl;
	}
	
	public bool finished()
	{
		return(mIsReady);
	}
	
	public void convert()
	{
		if(hasConverted == false) 
		{
			// Set before the null check, so a failed load is not retried and getTexture keeps
			// returning null.
			hasConverted = true;
			
			if(myLoader.texture != null)
			{
                // All the web images need to contain an alpha layer!!
				tempTex = new Texture2D(myLoader.texture.width,myLoader.texture.height, TextureFormat.ARGB32, false);
				myLoader.LoadImageIntoTexture(tempTex);
				tempTex.Apply();
			}
			else
			{
				Debug.Log("IASAdvert - Loader texture is null : " + slotName );
			}
		}
	}
	
	public Texture getTexture()
	{
		if(hasConverted == false) convert ();
		
		return(tempTex);
	}
	
	public string getSlotName()
	{
		return(slotName);
	}
	
	public string getLinkURL()
	{
		return(linkurl);
	}
	
}
