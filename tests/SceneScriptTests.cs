/*
 * Checks small scene components and helpers by building bare GameObjects or driving the running
 * game with Run commands, then reading back transforms, TextMesh text, menu labels, PlayerPrefs or
 * static fields. Component tests attach the script under test and run a frame so its update has
 * acted before the assertions. Menu tests go through options, the shop or the online lobby and
 * read the labels those menus fill in. Saved-array tests restart the game on a temporary prefs
 * file, deleted in finally.
 */
using System.IO;
using UnityEngine;
using Xunit;

// Small scene scripts, text helpers, saved arrays, chat phrases and lobby error texts.
public class SceneScriptTests : GameTest
{
	[Fact]
	public void FixRatioKeepsTheHeightInStepWithTheScreenAspect()
	{
		GameObject go = new GameObject("panel");
		// The starting scale is (1,2,5) so the assertion shows that x and z are reset to 1 and y
		// is replaced by the aspect: 1920/1080 ≈ 1.7778.
		go.transform.localScale = new Vector3(1, 2, 5);
		go.AddComponent<FixRatio>();
		EngineHost.SetScreenSize(1920, 1080);
		Run("frames 1");
		Assert.Equal(new Vector3(1, 1920 / 1080f, 1), go.transform.localScale);
		// A second size and another frame show the scale is recomputed, not set once; y becomes
		// 1024/768 ≈ 1.3333, compared to five decimals.
		EngineHost.SetScreenSize(1024, 768);
		Run("frames 1");
		Assert.Equal(1024 / 768f, go.transform.localScale.y, 5);
	}

	[Fact]
	public void MooCamFindsTheUIRootOnItsParent()
	{
		// MooCam's static root and cam must be the very instances on the scene's UI Root and its
		// UI Camera child.
		GameObject ui = GameObject.Find("UI Root");
		Assert.Same(ui.GetComponent<UIRoot>(), MooCam.root);
		Assert.Same(ui.transform.Find("UI Camera").GetComponent<Camera>(), MooCam.cam);
	}

	[Fact]
	public void CopyWheelsFollowsItsTargetsHeightAndAngles()
	{
		GameObject target = new GameObject("wheel");
		// The target differs from the copy in x and z, so only its y of 0.3 should carry over,
		// leaving the copy at (1, 0.3, 2).
		target.transform.localPosition = new Vector3(5, 0.3f, 5);
		target.transform.localEulerAngles = new Vector3(30, 0, 0);
		GameObject copy = new GameObject("copy");
		copy.transform.localPosition = new Vector3(1, 0, 2);
		CopyWheels wheels = copy.AddComponent<CopyWheels>();
		wheels.targetObject = target;
		// With doRotation on, the copy's x angle follows the target's 30 degrees, compared to
		// three decimals.
		wheels.doRotation = true;
		Run("frames 1");
		Assert.Equal(new Vector3(1, 0.3f, 2), copy.transform.localPosition);
		Assert.Equal(30f, copy.transform.localEulerAngles.x, 3);
	}

	[Fact]
	public void MotorcycleFakeSkinGoesOnMeshRenderersOnly()
	{
		GameObject bike = new GameObject("bike");
		bike.AddComponent<MeshRenderer>();
		// The trail sits between bike and wheel, so the wheel's MeshRenderer is reached through a
		// TrailRenderer node whose own material must stay null.
		GameObject trail = new GameObject("trail");
		trail.transform.parent = bike.transform;
		trail.AddComponent<TrailRenderer>();
		GameObject wheel = new GameObject("wheel");
		wheel.transform.parent = trail.transform;
		wheel.AddComponent<MeshRenderer>();
		Material skin = new Material(Shader.Find("skin"));
		bike.AddComponent<Motorcycle_Fake>().setTexture(skin);
		Assert.Same(skin, bike.renderer.sharedMaterial);
		Assert.Same(skin, wheel.renderer.sharedMaterial);
		Assert.Null(trail.renderer.sharedMaterial);
	}

	[Fact]
	public void SecondBackgroundDestroysItself()
	{
		// The scene already holds an object named Background; after a frame it remains and the
		// second background, bg2, is gone.
		GameObject second = new GameObject("bg2");
		second.AddComponent<backGroundScript>();
		Run("frames 1");
		Assert.NotNull(GameObject.Find("Background"));
		Assert.Null(GameObject.Find("bg2"));
	}

	// A check box on a menu flips and sends its string with the new state's suffix.
	[Fact]
	public void CheckBoxSendsOnThenOffToItsMenu()
	{
		Run("tap global_options");
		// Each tap on the pause menu's shadows box flips Persistent.shadowsEnabled and which of
		// mesh_on and mesh_off is active.
		MooCheckBox check = ((Moo_PauseMenu)MooManager.self.currentMenu).shadows;
		Run("tap shadows");
		Assert.True(Persistent.shadowsEnabled);
		Assert.True(check.mesh_on.activeSelf && !check.mesh_off.activeSelf);
		Run("tap shadows");
		Assert.False(Persistent.shadowsEnabled);
		Assert.True(check.mesh_off.activeSelf && !check.mesh_on.activeSelf);
	}

	/// <summary>
	/// Builds a label with a TextMesh and a child named shadow with its own TextMesh, which the
	/// colour-tag test reads back; overrideWrapSize is the line width wrapText uses.
	/// </summary>
	static MooSubText SubText(int wrap)
	{
		GameObject go = new GameObject("label");
		go.AddComponent<TextMesh>();
		GameObject shadow = new GameObject("shadow");
		shadow.transform.parent = go.transform;
		shadow.AddComponent<TextMesh>();
		MooSubText t = go.AddComponent<MooSubText>();
		t.overrideWrapSize = wrap;
		return t;
	}

	[Theory]
	[InlineData("the quick brown fox", 10, "the quick\nbrown fox")]
	[InlineData("extraordinarily long", 10, "extraordinarily\nlong")]
	[InlineData("a b c", 28, "a b c")]
	public void WrapTextBreaksLinesAtTheWrapSize(string input, int size, string wrapped)
	{
		// "the quick brown fox" at size 10 breaks after "quick", nine characters; a word longer
		// than the size, "extraordinarily" at 15, stays whole on its own line.
		MooSubText t = SubText(size);
		t.wrapText = input;
		Assert.Equal(wrapped, t.text);
		Assert.Equal(wrapped, t.GetComponent<TextMesh>().text);
	}

	[Fact]
	public void SubMeshShowsTheTextWithoutColourTags()
	{
		// The main TextMesh keeps the colour tags, while the shadow child gets the same words with
		// every tag stripped.
		MooSubText t = SubText(28);
		t.text = TT.green("Go") + " now " + TT.red("!");
		Assert.Equal("Go now !", t.transform.Find("shadow").GetComponent<TextMesh>().text);
		Assert.StartsWith("<color=", t.GetComponent<TextMesh>().text);
	}

	// Prices as the shop shows them: short on its button, in full on the info page.
	[Theory]
	[InlineData(999, "999", "999")]
	[InlineData(12500, "12.5K", "12,500")]
	[InlineData(3000000, "3M", "3,000,000")]
	public void ShopShowsPricesShortOnButtonsAndInFullOnTheInfoPage(int cost, string shortPrice, string fullPrice)
	{
		// The cost is set before the shop opens so its button is built from it: 12500 shows as
		// 12.5K on the button and 12,500 on the info page.
		AirportManager.airplaneFromId(1).setCost(cost);
		Run("tap shop");
		MooUpgradeButton button = null;
		// Finds the button whose myString is item_1, the same name then tapped to open the info
		// page.
		foreach (MooUpgradeButton b in Object.FindObjectsOfType<MooUpgradeButton>())
			if (b.myString == "item_1")
				button = b;
		Assert.Equal(TT.blue("$") + TT.red(shortPrice), button.myText.text);
		Run("tap item_1");
		Assert.Equal("Cost: " + TT.blue("$") + TT.red(fullPrice), ((Moo_InfoMenu)MooManager.self.getMenu("moo_info")).txt_object_cost.text);
	}

	// The round's HUD timer shows minutes from 60 s up, the win screen's countdown seconds only.
	[Fact]
	public void TimesShowMinutesAndSecondsOnTheRoundTimer()
	{
		// The round timer only runs once a second player is in the room, so one is added before
		// timeLeft is set.
		Run("tap playOnline", "frames 30", "tap btn_newroomscavenge", "frames 80");
		PhotonCloud.AddPlayer("Other");
		Run("frames 7");
		// 65.55 s shows as 1:05.5, one minute and five seconds padded to two digits with one
		// decimal; 9.31 s shows as 9.3 with no minutes.
		Game_Scavenge.timeLeft = 65.55f;
		Run("frames 1");
		Assert.Equal("1:05.5", ControlHandler.self.txt_top_middle.text);
		Game_Scavenge.timeLeft = 9.31f;
		Run("frames 1");
		Assert.Equal("9.3", ControlHandler.self.txt_top_middle.text);
	}

	// Unlocks are kept as one comma list per array; entries missing or unreadable take -1 (locked).
	[Fact]
	public void SavedArraysRoundTripAcrossStartsAndMissingEntriesTakeTheDefault()
	{
		// Each Start(prefs) restarts the game on this file, so an unlock set before a restart must
		// be read back after it.
		string prefs = Path.GetTempFileName();
		try
		{
			Start(prefs);
			Assert.False(UpgradeManager.isUpgradeUnlocked(7));
			UpgradeManager.setUpgradeUnlocked(7);
			Start(prefs);
			Assert.True(UpgradeManager.isUpgradeUnlocked(7));
			Assert.True(UpgradeManager.isAirportUnlocked(2));
			// In "1,x,1" the x can't be read and entries past the third are absent, so both become
			// -1 while the array keeps its length of 255.
			PlayerPrefs.SetString("airports_unlocked", "1,x,1");
			UpgradeManager.reloadStats();
			Assert.Equal(new[] { 1, -1, 1, -1 }, UpgradeManager.airports_unlocked[0..4]);
			Assert.Equal(255, UpgradeManager.airports_unlocked.Length);
		}
		finally
		{
			File.Delete(prefs);
		}
	}

	[Fact]
	public void ChatStringsByIndexAndBack()
	{
		// Index -1 and index 13 both return error strings, and getIndex matches exact case, so
		// "follow me!" gives -1.
		Assert.Equal("Negative Index Error!", NetplayChatStrings.getString(-1));
		Assert.Equal("High Index error!", NetplayChatStrings.getString(13));
		Assert.Equal(8, NetplayChatStrings.getIndex("Follow me!"));
		Assert.Equal(-1, NetplayChatStrings.getIndex("follow me!"));
	}

	[Theory]
	[InlineData(PhotonNetworkingMessage.OnConnectionFail, "Connection error!", "Please check your internet connection!")]
	[InlineData(PhotonNetworkingMessage.OnFailedToConnectToPhoton, "Couldn't Connect!", "Please check your internet connection!")]
	[InlineData(PhotonNetworkingMessage.OnPhotonCreateRoomFailed, "Couldn't Create Room!", "Try a different username or join another game!")]
	[InlineData(PhotonNetworkingMessage.OnPhotonJoinRoomFailed, "Couldn't Join Room!", "It may have filled since you joined!")]
	[InlineData(PhotonNetworkingMessage.OnPhotonRandomJoinFailed, "Couldn't Join Room!", "Rooms may be full, please try again!")]
	[InlineData(PhotonNetworkingMessage.OnDisconnectedFromPhoton, "Left Room!!", "You've been idle for a while!")]
	[InlineData(PhotonNetworkingMessage.OnJoinedRoom, "Error!", "There was an unknown connection error!")]
	public void LobbyErrorTexts(PhotonNetworkingMessage message, string title, string body)
	{
		// OnJoinedRoom is no failure message, so it falls to the generic title and body.
		Assert.Equal(title, NetplayErrors.getTitleForError(message));
		Assert.Equal(body, NetplayErrors.getBodyForError(message));
	}
}
