// Stand-in for the Photon cloud shared by the player processes of this machine, in the folder named by PHOTON_CLOUD_DIR.
// A room is a folder of room.json (name, max players, open, properties) and a log for each player in it, ID.log: a
// line of JSON for each message (join, instantiate, view), written by that player only; leaving renames it ID.left.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json.Nodes;
using ExitGames.Client.Photon;
using UnityEngine;

static class PhotonSharedCloud
{
	public static readonly string folder = Environment.GetEnvironmentVariable("PHOTON_CLOUD_DIR");

	// Another player of this client's room, with how far its log has been read.
	class Peer
	{
		public PhotonPlayer player;
		public long read;
		public long joinedAt;                                    // its log's length when this client joined: views sent before are not delivered
		public List<GameObject> copies = new List<GameObject>();
	}

	static Dictionary<int, Peer> peers = new Dictionary<int, Peer>();
	static string myLog;
	static PosixSignalRegistration[] leavesOnSignals;

	public static bool on { get { return !string.IsNullOrEmpty(folder); } }

	// How long the last look at the room's folder took.
	public static int pollMilliseconds;

	static string RoomFolder(string name) { return Path.Combine(folder, Uri.EscapeDataString(name)); }

	public static List<Room> Rooms()
	{
		Directory.CreateDirectory(folder);
		List<Room> rooms = new List<Room>();
		foreach (string dir in Directory.GetDirectories(folder))
		{
			Room r = ReadRoom(dir);
			if (r != null) rooms.Add(r);
		}
		return rooms;
	}

	// The room as its folder holds it now; null while it is being made or once it has gone.
	static Room ReadRoom(string dir)
	{
		try
		{
			JsonNode json = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "room.json")));
			Hashtable props = new Hashtable();
			foreach (KeyValuePair<string, JsonNode> kv in json["properties"].AsObject()) props[kv.Key] = Decode(kv.Value);
			Room r = new Room((string)json["name"], (int)json["maxPlayers"], props);
			r.open = (bool)json["open"];
			foreach (string log in Directory.GetFiles(dir, "*.log")) r.players.Add(new PhotonPlayer(LogId(log), JoinedName(log)));
			return r;
		}
		catch (IOException) { return null; }
	}

	static int LogId(string log) { return int.Parse(Path.GetFileNameWithoutExtension(log)); }

	static string JoinedName(string log) { return (string)JsonNode.Parse(File.ReadLines(log).First())["join"]; }

	public static void Create(Room r)
	{
		JsonObject props = new JsonObject();
		foreach (KeyValuePair<object, object> kv in r.customProperties) props[(string)kv.Key] = Encode(kv.Value);
		string dir = RoomFolder(r.name);
		Directory.CreateDirectory(dir);
		Place(dir, "room.json", new JsonObject { ["name"] = r.name, ["maxPlayers"] = r.maxPlayers, ["open"] = r.open, ["properties"] = props });
	}

	// Writes the file whole under a passing name, then gives it its name unless a file has it: no one reads half a file.
	static bool Place(string dir, string name, JsonNode json)
	{
		string passing = Path.Combine(dir, Environment.ProcessId + ".tmp");
		File.WriteAllText(passing, json.ToJsonString() + "\n");
		try { File.Move(passing, Path.Combine(dir, name)); return true; }
		catch (IOException) { File.Delete(passing); return false; }
	}

	// This client enters the room: the players whose logs are there are in it, and it takes the first ID that no log has had.
	public static void Join(Room r, PhotonPlayer me)
	{
		string dir = RoomFolder(r.name);
		r.players.Clear();
		peers.Clear();
		for (int id = 1; myLog == null; id++)
		{
			string log = Path.Combine(dir, id + ".log");
			if (File.Exists(log))
			{
				peers[id] = new Peer { player = new PhotonPlayer(id, JoinedName(log)), joinedAt = new FileInfo(log).Length };
				r.players.Add(peers[id].player);
			}
			else if (!File.Exists(Path.Combine(dir, id + ".left")) && Place(dir, id + ".log", new JsonObject { ["join"] = me.name }))
			{
				me.ID = id;
				r.players.Add(me);
				myLog = log;
			}
		}
		// A player that quits, ends or is stopped (Ctrl-C, kill) leaves too.
		if (leavesOnSignals == null)
		{
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => Leave();
			leavesOnSignals = new PosixSignalRegistration[] {
				PosixSignalRegistration.Create(PosixSignal.SIGINT, context => Leave()), PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => Leave()) };
		}
	}

	// This client leaves its room: its log becomes ID.left, so no ID is given twice; the room's folder goes with its last player.
	public static void Leave()
	{
		if (myLog == null) return;
		File.Move(myLog, Path.ChangeExtension(myLog, ".left"));
		string dir = Path.GetDirectoryName(myLog);
		myLog = null;
		if (Directory.GetFiles(dir, "*.log").Length == 0) Directory.Delete(dir, true);
		foreach (Peer peer in peers.Values) PhotonNetwork.DestroyAll(peer.copies);
		peers.Clear();
	}

	static void Write(JsonObject message) { File.AppendAllText(myLog, message.ToJsonString() + "\n"); }

	public static void Instantiated(string prefabName, Vector3 position, Quaternion rotation, int[] viewIDs)
	{
		Write(new JsonObject { ["instantiate"] = prefabName, ["position"] = Encode(position), ["rotation"] = Encode(rotation),
			["views"] = new JsonArray(Array.ConvertAll(viewIDs, id => (JsonNode)id)) });
	}

	public static void Sent(int viewID, object[] values)
	{
		Write(new JsonObject { ["view"] = viewID, ["data"] = new JsonArray(Array.ConvertAll(values, Encode)) });
	}

	// Reads what the other players of the room wrote since the last look; a player whose log has gone has left.
	public static void Poll(Room r)
	{
		Stopwatch watch = Stopwatch.StartNew();
		List<int> present = new List<int>();
		foreach (string log in Directory.GetFiles(Path.GetDirectoryName(myLog), "*.log"))
		{
			int id = LogId(log);
			if (id == PhotonNetwork.player.ID) continue;
			present.Add(id);
			if (!peers.ContainsKey(id)) peers[id] = new Peer();
			Read(r, id, peers[id], log);
		}
		foreach (int id in peers.Keys.Except(present).ToList())
		{
			Peer peer = peers[id];
			peers.Remove(id);
			PhotonNetwork.DestroyAll(peer.copies);
			if (peer.player == null) continue;
			r.players.Remove(peer.player);
			PhotonNetwork.Send(PhotonNetworkingMessage.OnPhotonPlayerDisconnected, peer.player);
		}
		pollMilliseconds = (int)watch.ElapsedMilliseconds;
	}

	// Takes the whole lines that the log has gained.
	static void Read(Room r, int id, Peer peer, string log)
	{
		byte[] bytes;
		try
		{
			using (FileStream f = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
			{
				f.Position = peer.read;
				bytes = new byte[f.Length - peer.read];
				f.ReadExactly(bytes);
			}
		}
		catch (FileNotFoundException) { return; }
		int start = 0;
		for (int end = Array.IndexOf(bytes, (byte)'\n'); end >= 0; start = end + 1, end = Array.IndexOf(bytes, (byte)'\n', start))
			Take(r, id, peer, JsonNode.Parse(Encoding.UTF8.GetString(bytes, start, end - start)), peer.read + start < peer.joinedAt);
		peer.read += start;
	}

	static void Take(Room r, int id, Peer peer, JsonNode message, bool beforeJoining)
	{
		if (message["join"] != null && peer.player == null)
		{
			peer.player = new PhotonPlayer(id, (string)message["join"]);
			r.players.Add(peer.player);
			PhotonNetwork.Send(PhotonNetworkingMessage.OnPhotonPlayerConnected, peer.player);
		}
		else if (message["instantiate"] != null)
		{
			GameObject prefab = Resources.Load((string)message["instantiate"], typeof(GameObject)) as GameObject;
			int[] viewIDs = message["views"].AsArray().Select(n => (int)n).ToArray();
			peer.copies.Add(PhotonNetwork.Spawn(prefab, (Vector3)Decode(message["position"]), (Quaternion)Decode(message["rotation"]), viewIDs));
		}
		else if (message["view"] != null && !beforeJoining)
		{
			PhotonView v = PhotonView.Find((int)message["view"]);
			if (v != null && v.observed != null && !v.isMine)
				PhotonNetwork.Serialize(v, new PhotonStream(false, message["data"].AsArray().Select(Decode).ToArray()), peer.player);
		}
	}

	// A value of a stream or a room property with its type: int, float, byte, bool, string, Vector3, Quaternion or byte[].
	static JsonNode Encode(object value)
	{
		if (value is Vector3 v) return new JsonArray("Vector3", v.x, v.y, v.z);
		if (value is Quaternion q) return new JsonArray("Quaternion", q.x, q.y, q.z, q.w);
		if (value is byte[] bytes) return new JsonArray("Byte[]", Convert.ToBase64String(bytes));
		if (value is int || value is float || value is byte || value is bool || value is string) return new JsonArray(value.GetType().Name, JsonValue.Create(value));
		throw new NotSupportedException("The shared cloud cannot send a " + value.GetType());
	}

	static object Decode(JsonNode node)
	{
		JsonArray a = node.AsArray();
		switch ((string)a[0])
		{
			case "Vector3": return new Vector3((float)a[1], (float)a[2], (float)a[3]);
			case "Quaternion": return new Quaternion((float)a[1], (float)a[2], (float)a[3], (float)a[4]);
			case "Byte[]": return Convert.FromBase64String((string)a[1]);
			case "Int32": return (int)a[1];
			case "Single": return (float)a[1];
			case "Byte": return (byte)a[1];
			case "Boolean": return (bool)a[1];
			default: return (string)a[1];
		}
	}
}
