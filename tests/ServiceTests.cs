/*
 * Checks banner sizing, the pre-close ad feed, billboard clicks, pause-menu settings and Arabic
 * text shaping. The feed test runs a small HTTP server on a background thread and points
 * HttpClient.DefaultProxy at it, so every request the game makes, whatever its host, reaches that
 * server; the proxy is restored and the server stopped in finally. Logged lines are captured by
 * swapping Console.Out for a StringWriter and putting it back afterwards. Settings are compared
 * against light objects, camera cull distances and static flags across restarts that share one
 * temporary prefs file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using ArabicSupport;
using UnityEngine;
using Xunit;

// Ads and analytics, settings and Arabic text.
public class ServiceTests : GameTest
{
	// ###################### ADS AND ANALYTICS ######################

	const AdmobAd.BannerAdType Smart = AdmobAd.BannerAdType.Universal_SmartBanner;
	/// <summary>
	/// Short names keep the InlineData rows readable.
	/// </summary>
	const AdmobAd.BannerAdType Small = AdmobAd.BannerAdType.Universal_Banner_320x50;
	const AdmobAd.BannerAdType Mid = AdmobAd.BannerAdType.Tablets_IAB_Banner_468x60;
	const AdmobAd.BannerAdType Wide = AdmobAd.BannerAdType.Tablets_IAB_LeaderBoard_728x90;

	// Reserved height is scaled to a 480-high screen; too little room falls back to the smart banner.
	// One row a branch.
	[Theory]
	[InlineData(1024, 768, 0, 0, true, Smart)]
	[InlineData(1024, 768, 0, 40, true, Mid)]
	[InlineData(1024, 768, 0, 0, false, Wide)]
	[InlineData(1024, 768, 0, 32, false, Small)]
	[InlineData(1024, 768, 0, 20, false, Smart)]
	[InlineData(800, 480, 100, 0, false, Mid)]
	[InlineData(800, 480, 100, 55, false, Small)]
	[InlineData(800, 480, 100, 40, false, Smart)]
	[InlineData(400, 800, 0, 40, false, Small)]
	[InlineData(400, 800, 0, 20, false, Smart)]
	[InlineData(300, 480, 0, 60, false, Smart)]
	public void BannerSizeFitsTheScreenBesideTheReservedSpace(int w, int h, float reservedW, float reservedH, bool smart, AdmobAd.BannerAdType expected)
	{
		// The screen size is set first because GetBannerType reads it; at 1024x768 without smart,
		// reserved heights 0, 32 and 20 give Wide, Small and Smart.
		EngineHost.SetScreenSize(w, h);
		Assert.Equal(expected, Persistent.self.GetBannerType(reservedW, reservedH, smart, "test"));
	}

	// The pre-close feed and its image, served by a local server that stands in for the ad host.
	[Fact]
	public void PreCloseBannerFeedIsParsedAndItsImageFetchedWithoutTheQuery()
	{
		byte[] png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 3, 0, 0, 0, 2, 8, 6, 0, 0, 0, 0, 0, 0, 0 };
		string feed = "{\"slots\":[{\"slotid\":\"slot1\",\"adurl\":\"http://ads.example/go\",\"imgurl\":\"http://ads.example/img.png?x=1\"}]}";
		List<string> asked = new List<string>();
		// A proxy is asked for the whole address, whatever the host; it answers on loopback only.
		TcpListener server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		int port = ((IPEndPoint)server.LocalEndpoint).Port;
		Thread serve = new Thread(() =>
		{
			try
			{
				// Serves one request per connection until Stop makes AcceptTcpClient throw, which
				// the catch below swallows to end the thread.
				while (true)
					using (TcpClient c = server.AcceptTcpClient())
					{
						StreamReader request = new StreamReader(c.GetStream());
						// Through a proxy the request line carries the absolute address, so Uri
						// parses path and query from it; the header lines are then skipped up to
						// the blank line.
						Uri url = new Uri(request.ReadLine().Split(' ')[1]);
						while (request.ReadLine() != string.Empty) { }
						lock (asked) asked.Add(url.PathAndQuery);
						// Only /ad/23.json gets the feed; every other path gets the image bytes.
						byte[] body = url.AbsolutePath == "/ad/23.json" ? System.Text.Encoding.UTF8.GetBytes(feed) : png;
						// Content-Length and Connection: close let the client read the whole body
						// and finish.
						byte[] head = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
						c.GetStream().Write(head, 0, head.Length);
						c.GetStream().Write(body, 0, body.Length);
					}
			}
			catch (Exception) { }
		});
		// A background thread cannot keep the test process alive if the accept loop never ends.
		serve.IsBackground = true;
		serve.Start();
		IWebProxy saved = HttpClient.DefaultProxy;
		try
		{
			// Start and its frames must run while the proxy points here; the results are read from
			// GameManager after it is restored.
			HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
			Start(null);
			Run("frames 5");
		}
		finally
		{
			HttpClient.DefaultProxy = saved;
			server.Stop();
		}
		// Slot 1 is the feed's only slot; slot 0 gives an empty string and texture 2 gives null.
		Assert.Equal("http://ads.example/go", GameManager.Instance.GetPreAdURL(1));
		Assert.Equal(string.Empty, GameManager.Instance.GetPreAdURL(0));
		Assert.Equal(3, GameManager.Instance.GetPreBannerTexture(1).width);
		Assert.Equal(2, GameManager.Instance.GetPreBannerTexture(1).height);
		Assert.Null(GameManager.Instance.GetPreBannerTexture(2));
		// asked holds each PathAndQuery, so the image was requested without its ?x=1 query.
		Assert.Contains("/img.png", asked);
		Assert.DoesNotContain("/img.png?x=1", asked);
	}

	// No IAS advert is ever served, so the billboard keeps its own link; a click logs and opens it.
	[Fact]
	public void BillboardAdvertKeepsItsOwnLinkAndItsClickIsLogged()
	{
		PlayLevel();
		Run("frames 25");
		MooAdvertButton billboard = GameObject.Find("billboard").GetComponent<MooAdvertButton>();
		// A link equal to moreGamesURL and a target texture the same as the source show no advert
		// replaced either.
		Assert.Equal(StaticBits.moreGamesURL, billboard.url);
		Assert.Same(billboard.sourceMaterial.mainTexture, billboard.targetMaterial.mainTexture);
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			Run("tap billboard");
			Assert.Contains("Analytics: IAS: IAS Ad Clicked: " + StaticBits.moreGamesURL, log.ToString());
			Assert.Contains("OpenURL: " + StaticBits.moreGamesURL, log.ToString());
			// Clearing the log keeps the billboard's lines apart from those of the more-games
			// button.
			log.GetStringBuilder().Clear();
			Run("tap global_moregames");
			Assert.Contains("Analytics: MoreGames button Click:0", log.ToString());
			Assert.Contains("OpenURL: " + StaticBits.moreGamesURL, log.ToString());
		}
		finally
		{
			Console.SetOut(console);
		}
	}

	// ###################### SETTINGS ######################

	static float[] CullDistances { get { return CameraFollow2D.self.camera.layerCullDistances; } }

	/// <summary>
	/// Shadows switch between two light objects; long distance gives cull distance 0 on every
	/// listed layer, otherwise 180 for ground_terrain and 90 for Motorcycle and MUUUUUD, with Water
	/// 0 either way.
	/// </summary>
	static void AssertSettings(bool shadows, bool longDistance, bool aiHidden, bool tilt, bool right)
	{
		Assert.Equal(shadows, Persistent.self.light_shadow.activeSelf);
		Assert.Equal(!shadows, Persistent.self.light_shadowless.activeSelf);
		Assert.Equal(longDistance ? 0f : 180f, CullDistances[LayerMask.NameToLayer("ground_terrain")]);
		Assert.Equal(longDistance ? 0f : 90f, CullDistances[LayerMask.NameToLayer("Motorcycle")]);
		Assert.Equal(longDistance ? 0f : 90f, CullDistances[LayerMask.NameToLayer("MUUUUUD")]);
		Assert.Equal(0f, CullDistances[LayerMask.NameToLayer("Water")]);
		Assert.Equal(aiHidden, RaceManager.aiHidden);
		Assert.Equal(tilt, ControlHandler.tilt_enabled);
		Assert.Equal(right, ControlHandler.right_enabled);
	}

	[Fact]
	public void SettingsFromThePauseMenuAreSavedAndReadBackOnTheNextStart()
	{
		// A fresh temporary file gives the defaults: shadows off, short distance, rivals shown,
		// tilt off, right on.
		string prefs = Path.GetTempFileName();
		try
		{
			Start(prefs);
			AssertSettings(false, false, false, false, true);
			Run("tap global_options");
			Assert.Equal("moo_pause", Menu);
			Run("tap shadows", "tap distance", "tap hideai", "tap tilt", "tap right");
			AssertSettings(true, true, true, true, false);
			Start(prefs);
			AssertSettings(true, true, true, true, false);
			// The boxes show the saved settings, so a tap turns each back.
			Run("tap global_options");
			// After the restart the boxes show the saved states, so tapping all five returns each
			// to its default, confirmed by the next Start.
			Moo_PauseMenu pause = (Moo_PauseMenu)MooManager.self.currentMenu;
			Assert.True(pause.shadows.myState && pause.distance.myState && pause.hideai.myState && pause.tilt.myState && !pause.right.myState);
			Run("tap shadows", "tap distance", "tap hideai", "tap right", "tap tilt");
			Start(prefs);
			AssertSettings(false, false, false, false, true);
		}
		finally
		{
			File.Delete(prefs);
		}
	}

	// ###################### ARABIC ######################

	// The scene's Arabic texts show their phrase shaped from the start.
	[Fact]
	public void ArabicObjectsShowTheirTextShaped()
	{
		// Each object's shown text is compared with ArabicFixer.Fix called with that object's own
		// flags, true and true for the example; the NotEqual checks show shaping changed the text.
		Fix3dTextCS mesh = GameObject.Find("Fix3dTextCS").GetComponent<Fix3dTextCS>();
		FixGUITextCS gui = GameObject.Find("FixGUITextCS").GetComponent<FixGUITextCS>();
		SetArabicTextExample example = GameObject.Find("SetArabicTextExample").GetComponent<SetArabicTextExample>();
		Assert.Equal(ArabicFixer.Fix(mesh.text, mesh.tashkeel, mesh.hinduNumbers), mesh.GetComponent<TextMesh>().text);
		Assert.Equal(ArabicFixer.Fix(gui.text, gui.tashkeel, gui.hinduNumbers), gui.gameObject.guiText.text);
		Assert.Equal(ArabicFixer.Fix(example.text, true, true), example.gameObject.guiText.text);
		Assert.NotEqual(mesh.text, mesh.GetComponent<TextMesh>().text);
		Assert.NotEqual(gui.text, gui.gameObject.guiText.text);
		Assert.NotEqual(example.text, example.gameObject.guiText.text);
	}
}
