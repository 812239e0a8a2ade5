// Stand-in for Photon PUN's PhotonNetwork: the client, talking to a cloud kept in this process (PhotonCloud) or, when
// PHOTON_CLOUD_DIR names a folder, shared by the player processes of this machine (PhotonSharedCloud); replies arrive over frames.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class NetworkingPeer
{
	public string ServerAddress = "localhost:5055";
}

public static class PhotonNetwork
{
	public const int MAX_VIEW_IDS = 1000;
	const int stepFrames = 3;

	public static bool autoJoinLobby = true;
	public static bool isMessageQueueRunning = true;
	public static NetworkingPeer networkingPeer = new NetworkingPeer();
	public static PhotonPlayer player = new PhotonPlayer(-1, "");

	static PeerState state = PeerState.PeerCreated;
	static bool initialConnect;
	static Room target;                                  // the room being entered, or the one we are in
	static bool targetCreated;
	static int lastViewSubId;
	static List<GameObject> instantiated = new List<GameObject>();
	static PhotonHandler handler;
	static int frame;
	static List<KeyValuePair<int, Action>> steps = new List<KeyValuePair<int, Action>>();

	public static PeerState connectionStateDetailed { get { return state; } }

	public static bool connected
	{
		get
		{
			return !initialConnect && state != PeerState.Uninitialized && state != PeerState.PeerCreated && state != PeerState.Disconnected
				&& state != PeerState.Disconnecting && state != PeerState.ConnectingToNameServer;
		}
	}

	public static bool insideLobby { get { return state == PeerState.JoinedLobby; } }
	public static bool inRoom { get { return state == PeerState.Joined; } }
	public static Room room { get { return inRoom ? target : null; } }
	public static bool isMasterClient { get { return inRoom && target.master == player; } }

	public static string playerName { get { return player.name; } set { player.name = value; } }

	public static PhotonPlayer[] playerList
	{
		get
		{
			if (!inRoom) return new PhotonPlayer[] { player };
			List<PhotonPlayer> l = new List<PhotonPlayer>(target.players);
			l.Sort((a, b) => a.ID.CompareTo(b.ID));
			return l.ToArray();
		}
	}

	public static PhotonPlayer[] otherPlayers
	{
		get { return Array.FindAll(inRoom ? playerList : new PhotonPlayer[0], p => p != player); }
	}

	// Replies take stepFrames frames; through the folder, the last look at it adds its time.
	public static int GetPing() { return connected ? (int)(stepFrames * Time.FrameSeconds * 1000) + PhotonSharedCloud.pollMilliseconds : 0; }

	public static RoomInfo[] GetRoomList() { return insideLobby ? Rooms().ConvertAll<RoomInfo>(r => r).ToArray() : new RoomInfo[0]; }

	static List<Room> Rooms() { return PhotonSharedCloud.on ? PhotonSharedCloud.Rooms() : PhotonCloud.rooms; }

	static Room FindRoom(string name) { return Rooms().Find(r => r.name == name); }

	public static bool ConnectToBestCloudServer(string gameVersion)
	{
		if (state != PeerState.PeerCreated && state != PeerState.Disconnected && state != PeerState.Uninitialized)
		{
			Debug.LogWarning("ConnectToBestCloudServer() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
			return false;
		}
		initialConnect = true;
		state = PeerState.ConnectingToNameServer;
		Later(stepFrames, () =>
		{
			if (!PhotonCloud.reachable)
			{
				state = PeerState.Disconnected;
				Send(PhotonNetworkingMessage.OnFailedToConnectToPhoton, DisconnectCause.ExceptionOnConnect);
				Send(PhotonNetworkingMessage.OnDisconnectedFromPhoton);
				return;
			}
			// With no saved best region this stub takes eu at once, where PUN pings the cloud
			// regions and keeps the fastest; whether the connection then succeeds depends only on
			// PhotonCloud.reachable.
			if (PhotonHandler.BestRegionCodeInPreferences == CloudRegionCode.none) PhotonHandler.BestRegionCodeInPreferences = CloudRegionCode.eu;
			Walk(ReachMaster, PeerState.ConnectingToMasterserver, PeerState.Authenticating);
		});
		return true;
	}

	static void ReachMaster()
	{
		bool first = initialConnect;
		initialConnect = false;
		state = PeerState.ConnectedToMaster;
		if (first) Send(PhotonNetworkingMessage.OnConnectedToPhoton);
		Later(1, () => { state = PeerState.JoinedLobby; Send(PhotonNetworkingMessage.OnJoinedLobby); });
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!ReadyForRoomOp("CreateRoom")) return false;
		if (string.IsNullOrEmpty(roomName)) roomName = Guid.NewGuid().ToString();
		if (FindRoom(roomName) != null)
		{
			Later(stepFrames, () => Send(PhotonNetworkingMessage.OnPhotonCreateRoomFailed, (short)32766, "A game with the specified id already exist."));
			return true;
		}
		RoomOptions o = roomOptions ?? new RoomOptions();
		Room r = new Room(roomName, o.maxPlayers, o.customRoomProperties);
		if (PhotonSharedCloud.on) PhotonSharedCloud.Create(r);
		else PhotonCloud.rooms.Add(r);
		Enter(r, true);
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		if (!ReadyForRoomOp("JoinRoom")) return false;
		Room r = FindRoom(roomName);
		string error = r == null ? "Game does not exist" : !r.open ? "Game closed" : r.maxPlayers > 0 && r.playerCount >= r.maxPlayers ? "Game full" : null;
		if (error != null)
		{
			short code = (short)(r == null ? 32758 : !r.open ? 32764 : 32765);
			Later(stepFrames, () => Send(PhotonNetworkingMessage.OnPhotonJoinRoomFailed, code, error));
			return true;
		}
		Enter(r, false);
		return true;
	}

	static bool ReadyForRoomOp(string op)
	{
		if (state == PeerState.JoinedLobby || state == PeerState.ConnectedToMaster) return true;
		Debug.LogError(op + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
		return false;
	}

	static void Enter(Room r, bool created)
	{
		target = r;
		targetCreated = created;
		Later(1, () =>
		{
			bool wasLobby = insideLobby;
			state = PeerState.DisconnectingFromMasterserver;
			if (wasLobby) Send(PhotonNetworkingMessage.OnLeftLobby);
			Later(stepFrames, () => Walk(() =>
			{
				if (PhotonSharedCloud.on) PhotonSharedCloud.Join(target, player);
				else target.Join(player);
				state = PeerState.Joined;
				if (targetCreated) Send(PhotonNetworkingMessage.OnCreatedRoom);
				Send(PhotonNetworkingMessage.OnJoinedRoom);
			}, PeerState.ConnectingToGameserver, PeerState.Joining));
		});
	}

	public static bool LeaveRoom()
	{
		if (!inRoom) { Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one."); return false; }
		state = PeerState.Leaving;
		Later(stepFrames, () =>
		{
			LeftRoomCleanup();
			Walk(ReachMaster, PeerState.ConnectingToMasterserver);
		});
		return true;
	}

	// Takes this client out of its room (a room left empty closes) and destroys what was instantiated in it over the network.
	static void LeftRoomCleanup()
	{
		if (target == null) return;
		bool wasIn = target.players.Remove(player);
		if (PhotonSharedCloud.on) PhotonSharedCloud.Leave();
		else if (target.playerCount == 0) PhotonCloud.rooms.Remove(target);
		target = null;
		player.ID = -1;
		DestroyAll(instantiated);
		if (wasIn) Send(PhotonNetworkingMessage.OnLeftRoom);
	}

	public static void Disconnect()
	{
		if (state == PeerState.PeerCreated || state == PeerState.Uninitialized || state == PeerState.Disconnected || state == PeerState.Disconnecting) return;
		steps.Clear();
		bool wasLobby = insideLobby;
		state = PeerState.Disconnecting;
		Later(1, () =>
		{
			if (wasLobby) Send(PhotonNetworkingMessage.OnLeftLobby);
			LeftRoomCleanup();
			initialConnect = false;
			state = PeerState.Disconnected;
			Send(PhotonNetworkingMessage.OnDisconnectedFromPhoton);
		});
	}

	// Instantiates Resources.Load(prefabName); its views get new view IDs owned by the local player.
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		// The group argument is ignored in this stub, while PUN puts the new views in that
		// interest group.
		if (!connected || !inRoom)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + state);
			return null;
		}
		GameObject prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
			return null;
		}
		int[] viewIDs = Array.ConvertAll(prefab.transform.GetComponentsInChildren<PhotonView>(), v => player.ID * MAX_VIEW_IDS + (++lastViewSubId));
		GameObject go = Spawn(prefab, position, rotation, viewIDs);
		instantiated.Add(go);
		// Other clients hear of the new object only when the shared folder is on, while PUN always
		// sends an instantiation event to the others in the room.
		if (PhotonSharedCloud.on) PhotonSharedCloud.Instantiated(prefabName, position, rotation, viewIDs);
		return go;
	}

	// The prefab's instance, its views given these IDs in order.
	internal static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, int[] viewIDs)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		PhotonView[] views = go.transform.GetComponentsInChildren<PhotonView>();
		for (int i = 0; i < views.Length; i++) views[i].viewID = viewIDs[i];
		return go;
	}

	internal static void DestroyAll(List<GameObject> objects)
	{
		foreach (GameObject go in objects) if (go != null) UnityEngine.Object.Destroy(go);
		objects.Clear();
	}

	public static void Destroy(PhotonView targetView)
	{
		if (targetView == null) { Debug.LogError("Destroy(targetPhotonView) failed, cause targetPhotonView is null."); return; }
		if (inRoom && !targetView.isMine && !isMasterClient)
		{
			Debug.LogError("Failed to Destroy PhotonView " + targetView + ". Client is neither owner nor masterClient taking over for owner who left: " + targetView.ownerId);
			return;
		}
		// Only this client's copy is destroyed here, while PUN also removes the object on the
		// other clients and from the room's cached events.
		instantiated.Remove(targetView.gameObject);
		UnityEngine.Object.Destroy(targetView.gameObject);
	}

	// --- the in-process side: timed replies, callbacks and serialization, driven by the hidden PhotonHandler ---

	internal static void Later(int frames, Action act)
	{
		if (handler == null)
		{
			GameObject go = new GameObject("PhotonMono");
			handler = go.AddComponent<PhotonHandler>();
			UnityEngine.Object.DontDestroyOnLoad(go);
		}
		int i = steps.FindIndex(k => k.Key > frame + frames);
		steps.Insert(i < 0 ? steps.Count : i, new KeyValuePair<int, Action>(frame + frames, act));
	}

	// Each state is held for stepFrames frames, then done runs.
	static void Walk(Action done, params PeerState[] states)
	{
		int t = 0;
		foreach (PeerState s in states) { PeerState st = s; Later(t, () => state = st); t += stepFrames; }
		Later(t, done);
	}

	internal static void Tick()
	{
		frame++;
		if (PhotonSharedCloud.on && inRoom) PhotonSharedCloud.Poll(target);
		while (steps.Count > 0 && steps[0].Key <= frame)
		{
			Action a = steps[0].Value;
			steps.RemoveAt(0);
			a();
		}
	}

	// Like PUN: while others are in the room, each of this client's views has its observed component write a PhotonStream.
	internal static void RunViewUpdate()
	{
		if (!inRoom || target.playerCount <= 1) return;
		foreach (PhotonView v in UnityEngine.Object.FindObjectsOfType<PhotonView>())
		{
			if (v == null || v.viewID == 0 || v.observed == null || !v.isMine) continue;
			PhotonStream s = new PhotonStream(true, null);
			Serialize(v, s, player);
			if (s.Count == 0) continue;
			if (PhotonSharedCloud.on) PhotonSharedCloud.Sent(v.viewID, s.ToArray());
			else PhotonCloud.lastSent[v.viewID] = s.ToArray();
		}
	}

	// The view's observed component writes its values to the stream, or reads those that the sender wrote.
	internal static void Serialize(PhotonView v, PhotonStream s, PhotonPlayer sender)
	{
		// The timestamp is this client's Time.time, while PUN stamps the message with the
		// synchronised server time.
		Call(v.observed, PhotonNetworkingMessage.OnPhotonSerializeView.ToString(), new object[] { s, new PhotonMessageInfo(sender, Time.time, v) });
	}

	// Like PUN's SendMonoMessage: every active MonoBehaviour that has the method gets it (one argument is passed as is, more as object[]);
	// an exception in one receiver is logged, as Unity does, and the others still get the message.
	internal static void Send(PhotonNetworkingMessage msg, params object[] args)
	{
		string name = msg.ToString();
		foreach (UnityEngine.MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
			if (mb != null) Call(mb, name, args);
	}

	static void Call(Component c, string name, object[] args)
	{
		for (Type t = c.GetType(); t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name != name) continue;
				int n = m.GetParameters().Length;
				if (n > 1 && n != args.Length) continue;
				try { m.Invoke(c, n == 0 ? null : n == args.Length ? args : new object[] { args }); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
				return;
			}
	}
}
