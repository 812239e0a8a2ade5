// Stand-in for the Photon cloud: its rooms live in this process; a test calls these as another client would.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public static class PhotonCloud
{
	public static List<Room> rooms = new List<Room>();
	public static bool reachable = true;                                        // false: connecting fails (OnFailedToConnectToPhoton)
	public static Dictionary<int, object[]> lastSent = new Dictionary<int, object[]>();  // viewID -> last values its owner wrote

	public static Room Find(string name) { return rooms.Find(r => r.name == name); }

	// A room made by another client, who is in it (and master).
	public static Room AddRoom(string name, int maxPlayers, Hashtable props)
	{
		Room r = new Room(name, maxPlayers, props);
		r.Join(new PhotonPlayer(0, name + " host"));
		rooms.Add(r);
		return r;
	}

	// Another client joins the room this client is in; OnPhotonPlayerConnected follows on the next frame.
	public static PhotonPlayer AddPlayer(string name)
	{
		Room r = PhotonNetwork.room;
		if (r == null) return null;
		PhotonPlayer p = r.Join(new PhotonPlayer(0, name));
		PhotonNetwork.Later(1, () => PhotonNetwork.Send(PhotonNetworkingMessage.OnPhotonPlayerConnected, p));
		return p;
	}
}
