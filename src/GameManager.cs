/*
 * Keeps a static reference to itself and, on Start, runs a coroutine that downloads a JSON list of
 * ad slots. Each slot's link and image URL, with the query string removed, are stored at the index
 * given by the slot id's last digit. Images are then downloaded into textures for slots 1 to 3.
 * The getters return these by index, giving an empty string or null outside the array range, and
 * empty or null values until the downloads fill them.
 */
using UnityEngine;
using System.Collections;

public class GameManager : MonoBehaviour {
	
	    private const string preCloseUrl = "http://ads.example/ad/23.json";
		
		public static GameManager Instance;
	
		private string[] preBannerURL = new string[4] {string.Empty, string.Empty, string.Empty, string.Empty};
		private string[] preBannerImageURL = new string[4] {string.Empty, string.Empty, string.Empty, string.Empty};
		private Texture[] preBannerTextures =  new Texture[4];
		
		
		void Start () 
		{
			Instance = this;
			
			StartCoroutine("FetchPreCloseBannerData");
		}
		
		public static void instantiate()
		{
			
		}


		public string GetPreAdURL(int bannerID = 0)
		{
			if(bannerID > -1 && bannerID < preBannerURL.Length)
			{
				return preBannerURL[bannerID];
			}
			else
			{
				return (string.Empty);
			}
		}
		
		public Texture GetPreBannerTexture (int bannerID = 0)
		{
			if(bannerID > -1 && bannerID < preBannerTextures.Length)
			{
				return preBannerTextures[bannerID];
			}
			else
			{
				return (null);
			}
		}

		private IEnumerator FetchPreCloseBannerData ()
		{
			WWW wwwJSON = new WWW (preCloseUrl);
			yield return wwwJSON;
			
			SimpleJSON.JSONNode rootNode = SimpleJSON.JSON.Parse (wwwJSON.text);
			
			// A failed parse or a missing slots key ends the coroutine with no banners stored.
			if (rootNode == null || rootNode["slots"] == null) 
			{
				wwwJSON.Dispose ();
				yield break;
			}
			
			foreach (SimpleJSON.JSONNode node in rootNode["slots"].AsArray) 
			{
				var slotid = (string)(node["slotid"]);
				// The slot id's last character is the index, e.g. an id ending in '2' fills index
				// 2.
				int bannerID =  int.Parse(new string(slotid[slotid.Length - 1], 1));

				preBannerURL[bannerID] = node["adurl"];
				preBannerImageURL[bannerID] =  node["imgurl"];
				int queryIndex = preBannerImageURL[bannerID].IndexOf("?");
				if (queryIndex >= 0)
				{
					// Drops the query string, e.g. "a.png?v=3" becomes "a.png".
					preBannerImageURL[bannerID] = preBannerImageURL[bannerID].Substring(0,queryIndex);
				}
			}
			
			wwwJSON.Dispose ();
			
			
			for (int i = 1; i <= 3; i++)
			{
				if (preBannerImageURL[i] == string.Empty)
				{
					continue;
				}
				WWW wwwImage = new WWW (preBannerImageURL[i]);
				yield return wwwImage;
				
				preBannerTextures[i] = wwwImage.texture;
				
				wwwImage.Dispose ();
			}
		}
}
