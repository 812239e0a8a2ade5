using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

// The online lobby and the online round.
public class OnlineTests : GameTest
{
	static Moo_Netplay Lobby { get { return Moo_Netplay.self; } }

	static void EnterLobby()
	{
		Run("tap playOnline", "frames 30");
		Assert.True(Lobby.sub_login.activeSelf);
	}

	// Title -> lobby -> a new room of that kind -> the level made online.
	static Motorcycle_Controller PlayInNewRoom(string button)
	{
		EnterLobby();
		Run("tap " + button, "frames 80");
		Assert.True(PhotonNetwork.inRoom && LevelManager.playing);
		return Motorcycle_Controller.playerCar;
	}

	// The car's CarSync writes a stream (incoming null) or reads one, which it must take whole.
	static object[] Serialize(Component car, object[] incoming)
	{
		PhotonStream stream = new PhotonStream(incoming == null, incoming);
		MethodInfo m = typeof(CarSync).GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.NonPublic);
		m.Invoke(car.GetComponent<CarSync>(), new object[] { stream, new PhotonMessageInfo(PhotonNetwork.player, Time.time, car.GetComponent<PhotonView>()) });
		if (incoming != null)
			Assert.ThrowsAny<System.ArgumentException>(() => stream.PeekNext());
		return stream.ToArray();
	}

	// A copy of a vehicle owned by another client, as that client's car appears here.
	static Motorcycle_Controller RemoteCopy(PhotonPlayer owner)
	{
		GameObject go = (GameObject)Object.Instantiate(Resources.Load("okMainBOOTY_todd_p"), Vector3.zero, Quaternion.identity);
		go.GetComponent<PhotonView>().viewID = owner.ID * PhotonNetwork.MAX_VIEW_IDS + 1;
		Run("frames 1");
		return go.GetComponent<Motorcycle_Controller>();
	}

	static string Instruction { get { return Instructor.self.mainText.text; } }

	// ###################### LOBBY ######################

	[Fact]
	public void LobbyConnectsThenANewRoomIsJoinedAndTheLevelLoadsOnline()
	{
		Run("tap playOnline");
		Assert.Equal("moo_netplay", Menu);
		Assert.True(Lobby.sub_connecting.activeSelf);
		Run("frames 30");
		Assert.True(Lobby.sub_login.activeSelf);
		// Reconnecting from the lobby, with no room to rejoin, disconnects and asks again (the
		// error panel first, as after leaving below).
		Moo_Netplay.reconnectToRoom();
		Run("frames 30", "tap back_error", "frames 30");
		Assert.True(Lobby.sub_login.activeSelf);
		Run("tap btn_newroom", "frames 80");
		Assert.True(PhotonNetwork.inRoom);
		Assert.StartsWith(NetplayNames.getExternalName() + "'s Room__", PhotonNetwork.room.name);
		Assert.StartsWith(NetplayNames.getExternalName() + "__", PhotonNetwork.playerName);
		Assert.True(LevelManager.playing);
		Assert.True(Motorcycle_Controller.playerCar.GetComponent<PhotonView>().isMine);
		Run("tap global_exit");
		Assert.Equal("moo_netplay", Menu);
		// The lobby asks to connect while the disconnect is still under way: the error panel first.
		Run("frames 30", "tap back_error", "frames 30", "tap btn_exit");
		Assert.Equal("moo_intro", Menu);
	}

	[Fact]
	public void UnreachableCloudShowsTheConnectError()
	{
		PhotonCloud.reachable = false;
		Run("tap playOnline", "frames 30");
		Assert.True(Lobby.sub_error.activeSelf);
		Assert.Equal("Couldn't Connect!", Lobby.errorTitleLabel.text);
	}

	// Everything from "__" on is hidden: the date or id that keeps a room or player name unique.
	[Theory]
	[InlineData("Plain", "Plain")]
	[InlineData("a__b__c", "a")]
	[InlineData("my_room__1", "my_room")]
	public void RoomAndPlayerNamesHideTheirSuffix(string full, string shown)
	{
		Assert.Equal(shown, NetplayManager.getExternalRoomName(full));
		Assert.Equal(shown, NetplayManager.getExternalName(full));
	}

	[Fact]
	public void PlayerNameCarriesAHiddenSuffixAndUnknownIdsAreNotConnected()
	{
		string full = NetplayNames.getCurrentPlayerName();
		Assert.Contains("__", full);
		Assert.Equal(NetplayNames.getExternalName(), NetplayManager.getExternalName(full));
		Assert.Equal("Not Connected", NetplayManager.getExternalName(5));
	}

	// Saved indices out of the lists' range fall back to each list's first word.
	[Theory]
	[InlineData(13, -1, 15, "Dusty Frog Bowl")]
	[InlineData(-1, 15, -1, "Dusty Frog Bowl")]
	public void SavedNameIndicesOutOfRangeFallBackToTheFirstWord(int first, int middle, int last, string name)
	{
		PlayerPrefs.SetInt("gotCachedName", 1);
		PlayerPrefs.SetInt("firstName", first);
		PlayerPrefs.SetInt("middleName", middle);
		PlayerPrefs.SetInt("lastName", last);
		Assert.Equal(name, NetplayNames.getExternalName());
	}

	[Fact]
	public void RandomAndPickedNamesAreShownAndSaved()
	{
		EnterLobby();
		string[] firsts = NetplayNames.allFirstNames;
		Assert.Equal(firsts[PlayerPrefs.GetInt("firstName")], Lobby.label1.text);
		Assert.Equal(NetplayNames.allLastnames[PlayerPrefs.GetInt("lastName")], Lobby.label3.text);
		Run("pick list1 Froggy", "frames 2");
		Assert.Equal("Froggy", Lobby.label1.text);
		Assert.Equal(12, PlayerPrefs.GetInt("firstName"));
		Assert.StartsWith("Froggy ", PhotonNetwork.playerName);
		Assert.Contains("good choice!", Lobby.labelNewName.text);
		string before = NetplayNames.getExternalName();
		Run("tap btn_randomname");
		Assert.NotEqual(before, NetplayNames.getExternalName());
		Assert.Equal(firsts[PlayerPrefs.GetInt("firstName")], Lobby.label1.text);
	}

	[Fact]
	public void RoomRowsShowModeAndFullRoomsAndBadJoinsShowTheErrorPanel()
	{
		PhotonCloud.AddRoom("Bob's Room__1[isScavenger]", 6, new Hashtable { { "isGather", false }, { "isScavenger", true } });
		PhotonCloud.AddRoom("Packed__2", 1, null);
		PhotonCloud.AddRoom("Gat__3[isGather]", 4, new Hashtable { { "isGather", true }, { "isScavenger", false } });
		EnterLobby();
		List<NetplayButtons> rows = NetplayButtons.currentButtonList;
		Assert.Equal(3, rows.Count);
		Assert.Equal("Bob's Room" + TT.green(" (OK!)"), rows[0].topLabel);
		Assert.StartsWith("[88FFFF](Scavenger)[-]  Players: ", rows[0].bottomlabel);
		Assert.Equal(NetplayButtons.red("Packed (Full)"), rows[1].topLabel);
		Assert.StartsWith("[FFFF88](Freeplay)", rows[1].bottomlabel);
		Assert.StartsWith("[88FFFF](Gatherer)", rows[2].bottomlabel);
		Assert.StartsWith("Random ", rows[1].roomName);

		Run("tap room2", "frames 10");
		Assert.True(Lobby.sub_error.activeSelf);
		Assert.Equal("Couldn't Join Room!", Lobby.errorTitleLabel.text);
		Assert.StartsWith("command failed: the button btn_newroom is hidden", Commands.Run("tap btn_newroom"));
		Assert.Equal(1, PhotonCloud.Find("Packed__2").playerCount);

		Run("tap back_error", "frames 5");
		Assert.True(Lobby.sub_login.activeSelf);
		PhotonCloud.rooms.Remove(PhotonCloud.Find("Gat__3[isGather]"));
		Run("tap room3", "frames 10");
		Assert.True(Lobby.sub_error.activeSelf);
		Assert.Equal("It may have filled since you joined!", Lobby.errorBodyLabel.text);

		Run("tap back_error", "frames 5", "tap room1", "frames 80");
		Assert.Equal("Bob's Room__1[isScavenger]", PhotonNetwork.room.name);
		Assert.True(LevelManager.playing);
		Assert.True(Game_Scavenge.active);
	}

	// ###################### ROUND ######################

	// The car's state goes out through a stream and a copy owned by the other client applies it.
	[Fact]
	public void CarStateSentThroughTheStreamIsAppliedByARemoteCopy()
	{
		Motorcycle_Controller car = PlayInNewRoom("btn_newroom");
		PhotonPlayer other = PhotonCloud.AddPlayer("Rival Racer__7");
		Run("frames 2");
		car.rigidbody.position = new Vector3(10, 2, 30);
		car.rigidbody.rotation = Quaternion.Euler(0, 90, 0);
		car.rigidbody.velocity = new Vector3(0, 0, 20);
		car.source_engine.pitch = 0.5f;
		car.source_wind.volume = 0.2f;
		object[] sent = Serialize(car, null);

		Motorcycle_Controller copy = RemoteCopy(other);
		Assert.False(copy.GetComponent<PhotonView>().isMine);
		Assert.Equal("Rival Racer", copy.GetComponent<CarSync>().nameLabel.GetComponent<UILabel>().text);
		Serialize(copy, sent);
		Assert.Equal(127 / 255f, copy.source_engine.pitch, 4);
		Assert.Equal(51 / 255f, copy.source_wind.volume, 4);
		Run("frames 1");
		Assert.Equal(new Vector3(0, 0, 20), copy.rigidbody.velocity);
		// Mixed source: a tenth of the way from its own place toward the sent one, then carried on.
		Assert.Equal(1f, copy.rigidbody.position.x, 1);
		Assert.True(copy.rigidbody.position.z > 3f && copy.rigidbody.position.z < 3.1f);
		Assert.True(copy.rigidbody.rotation.eulerAngles.y > 1f);
	}

	[Fact]
	public void RoomStatsLobbyCountsAndTheRestoratorFollowTheRoom()
	{
		Motorcycle_Controller car = PlayInNewRoom("btn_newroom");
		Assert.Equal(1, PlayerPrefs.GetInt("NET lobbies joined", 0));
		Assert.Equal(1, PlayerPrefs.GetInt("NET rooms joined", 0));
		// A logger made later, as a reloaded scene makes one, logs and counts too.
		new GameObject("later").AddComponent<NetplayLogger>().OnJoinedRoom();
		Assert.Equal(2, PlayerPrefs.GetInt("NET rooms joined", 0));
		PhotonCloud.AddPlayer("Other");
		Run("frames 8");
		UILabel stats = GameObject.Find("ServerStats").GetComponent<NetplayServerStats>().myFont;
		Assert.StartsWith(NetplayButtons.blue(NetplayManager.getExternalRoomName(PhotonNetwork.room.name)) + "\n Players: " + NetplayButtons.blue("2"), stats.text);
		Assert.Contains("Ping: ", stats.text);
		// A new arrival is told which view is this client's car.
		PhotonView view = car.GetComponent<PhotonView>();
		Assert.Equal(new object[] { "bob", view.viewID, view.ownerId }, PhotonCloud.lastSent[1]);
	}

	// A buffered weapon launch and a payload follow the flags, on the next write only; the reader
	// must take them all. A dropped hazard, which has no target, goes out with target 0.
	[Fact]
	public void StreamWithABufferedWeaponLaunchAndPayloadIsReadWhole()
	{
		Motorcycle_Controller car = PlayInNewRoom("btn_newroom");
		PhotonPlayer other = PhotonCloud.AddPlayer("Other");
		CarSync sync = car.GetComponent<CarSync>();
		int view = car.GetComponent<PhotonView>().viewID;
		sync.localWeaponSpawned(0, new Vector3(1, 2, 3), Quaternion.identity, 4f, view, view, 9);
		sync.localWeaponPayload(view);
		Run("frames 7");
		object[] sent = PhotonCloud.lastSent[view];
		Assert.Equal((byte)1, sent[sent.Length - 9]);
		Assert.Equal((byte)1, sent[sent.Length - 2]);
		Motorcycle_Controller copy = RemoteCopy(other);
		Serialize(copy, sent);
		Run("frames 6");
		sent = PhotonCloud.lastSent[view];
		Assert.Equal(new object[] { (byte)0, (byte)0 }, sent[^2..]);
		Serialize(copy, sent);

		Run("touch pickup_stopsign", "key Space", "frames 6");
		sent = PhotonCloud.lastSent[view];
		Assert.Equal(new object[] { (byte)1, 0, view }, new[] { sent[^8], sent[^4], sent[^3] });
	}

	static int Rotl(int seed)
	{
		uint v = 2840830812;
		int s = seed % 32;
		return (int)(s == 0 ? v : (v << s) | (v >> (32 - s)));
	}

	[Fact]
	public void ScavengeRoundWithASecondClientStartsTheTimerAndSpawnsCoinsFromTheSeed()
	{
		Motorcycle_Controller car = PlayInNewRoom("btn_newroomscavenge");
		Assert.True(Game_Scavenge.active);
		Assert.Equal("Waiting for other players...", ControlHandler.self.txt_top_middle.text);
		PhotonCloud.AddPlayer("Other");
		Run("frames 7");
		Assert.InRange(Game_Scavenge.timeLeft, 119.5f, 120f);
		Assert.True(PhotonCloud.lastSent.ContainsKey(car.GetComponent<PhotonView>().viewID));
		int bits = Rotl(Game_Scavenge.randomSeed);
		List<string> expected = new List<string>();
		for (int n = 0; n < 6; n++)
			if ((bits & (1 << n)) != 0)
				expected.Add((n % 3 == 0 ? "NosCan5" : "NosCan") + "[" + n + "]");
		Assert.Equal(expected, Game_Scavenge.self.spawned.ConvertAll(c => c.name));
	}

	[Theory]
	[InlineData(int.MinValue, 31, true)]
	[InlineData(int.MaxValue, 31, false)]
	[InlineData(1, 0, true)]
	[InlineData(2, 0, false)]
	[InlineData(2, 33, true)]
	public void BitFromInt(int value, int bit, bool set)
	{
		Assert.Equal(set, Game_Scavenge.bitFromInt(value, bit));
	}

	[Fact]
	public void SortedScoresPutsBestFirstAndTiesByEarlierTime()
	{
		Game_Scavenge.setPlayerScore(1, 1);
		Game_Scavenge.setPlayerScore(2, 2);
		Game_Scavenge.setPlayerScore(3, 3);
		Game_Scavenge.timeLeft = 100;
		Game_Scavenge.setPlayerScore(4, 2);
		Game_Scavenge.addPlayerScore(5, 2);
		Assert.Equal(new[] { 3, 5, 2, 4, 1 }, Game_Scavenge.sortedScores().ConvertAll(p => p.Key));
	}

	// Coins picked up score locally, go out on the next write, count for the sender where read;
	// the round's end ranks the players on the win screen and counts down to the next round.
	[Fact]
	public void CollectedCoinsScoreAndTheWinScreenRanksThePlayers()
	{
		Motorcycle_Controller car = PlayInNewRoom("btn_newroomscavenge");
		PhotonPlayer other = PhotonCloud.AddPlayer("Rival__2");
		Run("frames 7");
		int me = PhotonNetwork.player.ID;
		GameObject coin5 = Game_Scavenge.self.spawned.Find(c => c.name.StartsWith("NosCan5"));
		int view = car.GetComponent<PhotonView>().viewID;
		object[] before = PhotonCloud.lastSent[view];
		Run("touch " + coin5.name, "frames 1");
		Assert.Equal(5, Game_Scavenge.getPlayerScore(me));
		Assert.StartsWith("Collected " + TT.green("+5!") + " Total: 5", Instruction);
		for (int i = 0; i < 6 && PhotonCloud.lastSent[view] == before; i++)
			Run("frames 1");
		object[] sent = PhotonCloud.lastSent[view];
		Assert.Contains((object)5, sent);
		Assert.Contains((object)(byte)coin5.GetComponent<CNetworkCoin>().networkID, sent);

		// The rival's copy reads the same kind of packet: its coin, its score of 1.
		Motorcycle_Controller copy = RemoteCopy(other);
		GameObject coin1 = Game_Scavenge.self.spawned.Find(c => c.name.StartsWith("NosCan["));
		object[] theirs = (object[])sent.Clone();
		int at = System.Array.IndexOf(theirs, (object)5);
		theirs[at] = 1;
		theirs[at + 2] = (byte)coin1.GetComponent<CNetworkCoin>().networkID;
		Serialize(copy, theirs);
		Assert.Equal(1, Game_Scavenge.getPlayerScore(other.ID));
		Assert.EndsWith("[collected]", coin1.name);
		Run("frames 1");
		Assert.Equal(TT.green("Rival") + ": Collected " + TT.green("+1!") + " Total: 1", Instruction);

		Game_Scavenge.timeLeft = 0.01f;
		Run("frames 2");
		Assert.Equal("moo_levelpassed", Menu);
		Moo_LevelPassed passed = (Moo_LevelPassed)MooManager.self.getMenu("moo_levelpassed");
		Assert.Equal("You came " + TT.blue("1st") + "!", passed.txt_position.text);
		Assert.StartsWith(TT.white("--> ") + TT.blue(NetplayNames.getExternalName()) + " \n5", passed.txt_name_1.text);
		Assert.StartsWith("Rival ", passed.txt_name_2.text);
		Assert.Equal("No player!", passed.txt_name_3.text);
		Run("frames 50");
		Assert.Matches(@"^Next game in: 9\.\d$", passed.nextLevelIn.text);
	}

	// A gather round: the master's time starts with a second player; coins score for their taker,
	// here and through the taker's stream; the race's finish ranks the players by coins.
	[Fact]
	public void GatherRoundScoresCoinsThroughTheStreamAndTheFinishRanksByCoins()
	{
		Motorcycle_Controller car = PlayInNewRoom("btn_newroomgather");
		Assert.True(Game_Gather.active);
		PhotonPlayer other = PhotonCloud.AddPlayer("Rival__2");
		Run("frames 7");
		Assert.InRange(Game_Gather.timeLeft, 119.5f, 120f);
		int me = PhotonNetwork.player.ID;
		GameObject coin5 = Game_Gather.self.spawned.Find(c => c.name.StartsWith("NosCan5"));
		int view = car.GetComponent<PhotonView>().viewID;
		object[] before = PhotonCloud.lastSent[view];
		Run("touch " + coin5.name);
		Assert.Equal(5, Game_Gather.getPlayerScore(me));
		for (int i = 0; i < 6 && PhotonCloud.lastSent[view] == before; i++)
			Run("frames 1");

		// After the chat string: the round's flag and its three values, Scavenge's flag, the score,
		// then the coins taken. The rival's copy sends its own score and coin.
		object[] theirs = (object[])PhotonCloud.lastSent[view].Clone();
		Assert.Equal((object)5, theirs[19]);
		GameObject coin1 = Game_Gather.self.spawned.Find(c => c.name.StartsWith("NosCan["));
		theirs[19] = 1;
		theirs[21] = (byte)coin1.GetComponent<CNetworkCoin>().networkID;
		Serialize(RemoteCopy(other), theirs);
		Assert.Equal(1, Game_Gather.getPlayerScore(other.ID));
		Assert.EndsWith("[collected]", coin1.name);

		for (int i = 0; i < 20; i++)
			Run("touch waypointholder_" + i % 4);
		Run("frames 125");
		Assert.Equal("moo_levelpassed", Menu);
		Moo_LevelPassed passed = (Moo_LevelPassed)MooManager.self.getMenu("moo_levelpassed");
		Assert.StartsWith(TT.white("--> ") + TT.blue(NetplayNames.getExternalName()) + " \n5", passed.txt_name_1.text);
		Assert.StartsWith("Rival \n 1", passed.txt_name_2.text);
		// Its countdown starts the next round, once: the race again from the start, with the round's
		// own coins and empty scores, and its finish ranks that round.
		Run("frames 560");
		Assert.NotEqual("moo_levelpassed", Menu);
		Assert.Equal(2, Game_Gather.currentGame);
		Assert.True(LevelManager.playing);
		Assert.Equal(0, Motorcycle_Controller.playerCar.currentLap);
		Assert.Empty(Game_Gather.playerScores);
		GameObject coin = Game_Gather.self.spawned.Find(c => c.name.StartsWith("NosCan["));
		Assert.NotNull(coin);
		Run("touch " + coin.name);
		for (int i = 0; i < 20; i++)
			Run("touch waypointholder_" + i % 4);
		Run("frames 125");
		Assert.Equal("moo_levelpassed", Menu);
		Assert.StartsWith(TT.white("--> ") + TT.blue(NetplayNames.getExternalName()) + " \n1", passed.txt_name_1.text);
		Assert.Equal("No player!", passed.txt_name_2.text);
	}

	[Fact]
	public void ChatPhraseGoesOutOnTheNextWriteAndTooFastIsRefused()
	{
		Motorcycle_Controller car = PlayInNewRoom("btn_newroom");
		PhotonCloud.AddPlayer("Other");
		Run("frames 60", "pick NetplayChat Follow me!");
		Assert.Equal("-> " + TT.green("Me") + ": Follow me!", Instruction);
		Run("frames 6");
		int view = car.GetComponent<PhotonView>().viewID;
		Assert.Equal("Follow me!", PhotonCloud.lastSent[view][13]);
		// The warning is shown here only, never sent.
		Run("pick NetplayChat Hello!");
		Assert.Equal(NetplayButtons.red("You are sending messages too fast!"), Instruction);
		Run("frames 6");
		Assert.Equal(string.Empty, PhotonCloud.lastSent[view][13]);
	}
}
