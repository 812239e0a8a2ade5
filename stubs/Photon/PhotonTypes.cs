// Stand-in for Photon PUN's data types: players, rooms, room options, Hashtable, the serialize stream and the state enums.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	// Like Photon's Hashtable: a missing key reads as null.
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { object v; TryGetValue(key, out v); return v; }
			set { base[key] = value; }
		}
	}
}

public enum PeerState { Uninitialized, PeerCreated, ConnectingToNameServer, ConnectingToMasterserver, Authenticating, ConnectedToMaster, JoinedLobby, DisconnectingFromMasterserver, ConnectingToGameserver, Joining, Joined, Leaving, Disconnecting, Disconnected }

public enum CloudRegionCode { eu, none }

public enum DisconnectCause { ExceptionOnConnect = 1023 }

public enum PhotonNetworkingMessage
{
	OnConnectedToPhoton, OnLeftRoom, OnPhotonCreateRoomFailed, OnPhotonJoinRoomFailed, OnCreatedRoom,
	OnJoinedLobby, OnLeftLobby, OnDisconnectedFromPhoton, OnConnectionFail, OnFailedToConnectToPhoton, OnJoinedRoom,
	OnPhotonPlayerConnected, OnPhotonPlayerDisconnected, OnPhotonRandomJoinFailed, OnPhotonSerializeView
}

public class PhotonPlayer
{
	public int ID { get; internal set; }
	public string name { get; set; }

	public PhotonPlayer(int id, string name) { ID = id; this.name = name; }
}

public class TypedLobby { }

public class RoomOptions
{
	public int maxPlayers;
	public ExitGames.Client.Photon.Hashtable customRoomProperties;
}

public class RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal int nextActor = 1;

	public string name { get; private set; }
	public int maxPlayers { get; internal set; }
	public bool open { get; set; }
	public int playerCount { get { return players.Count; } }
	public ExitGames.Client.Photon.Hashtable customProperties { get; private set; }

	internal RoomInfo(string name, int maxPlayers, ExitGames.Client.Photon.Hashtable props)
	{
		this.name = name;
		this.maxPlayers = maxPlayers;
		open = true;
		customProperties = new ExitGames.Client.Photon.Hashtable();
		if (props != null) foreach (var kv in props) customProperties[kv.Key] = kv.Value;
	}

	// The master client is the player with the lowest ID, as in PUN.
	internal PhotonPlayer master
	{
		get { PhotonPlayer m = null; foreach (PhotonPlayer p in players) if (m == null || p.ID < m.ID) m = p; return m; }
	}

	internal PhotonPlayer Join(PhotonPlayer p) { p.ID = nextActor++; players.Add(p); return p; }
}

public class Room : RoomInfo
{
	internal Room(string name, int maxPlayers, ExitGames.Client.Photon.Hashtable props) : base(name, maxPlayers, props) { }
}

public class PhotonMessageInfo
{
	/// <summary>
	/// This stub keeps none of its arguments and has no sender, timestamp or photonView members,
	/// all of which PUN's PhotonMessageInfo has.
	/// </summary>
	public PhotonMessageInfo(PhotonPlayer sender, double timestamp, PhotonView view) { }
}

// Values written with SendNext are read back in the same order with ReceiveNext (PeekNext reads without moving on).
public class PhotonStream
{
	readonly bool write;
	readonly List<object> data;
	int next;

	public PhotonStream(bool write, object[] incomingData)
	{
		this.write = write;
		data = incomingData == null ? new List<object>() : new List<object>(incomingData);
	}

	public bool isWriting { get { return write; } }
	public int Count { get { return data.Count; } }

	public void SendNext(object obj)
	{
		if (!write) { UnityEngine.Debug.LogError("Error: you cannot write/send to a stream that is in read mode."); return; }
		data.Add(obj);
	}

	public object ReceiveNext()
	{
		if (write) { UnityEngine.Debug.LogError("Error: you cannot read this stream that you are writing!"); return null; }
		return data[next++];
	}

	public object PeekNext()
	{
		if (write) { UnityEngine.Debug.LogError("Error: you cannot read this stream that you are writing!"); return null; }
		return data[next];
	}

	public object[] ToArray() { return data.ToArray(); }
}
