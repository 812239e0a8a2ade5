/*
 * Holds global netplay state: the first instance becomes the static self and Instance, onlineMode
 * tracks whether play is online and disconnects when cleared, and static helpers strip the "__"
 * suffix from room and player names and report the room list. When debugExtrarooms is set, both
 * room calls repeat every room extraRoomsMultiplier times.
 */
using UnityEngine;

public class NetplayManager : MonoBehaviour
{
    private const int extraRoomsMultiplier = 4;

    /// <summary>
    /// Both fields point at the same first instance; later instances log an error and leave them
    /// alone.
    /// </summary>
    public static NetplayManager self = null;

    public static NetplayManager Instance;

    public bool obnoxiousDebug = false;

    public bool debugExtrarooms = false;

    static bool _onlineMode = false;


    #region Save these locally!
    public string gameVersion = "1.0f";
    public int maxPlayersPerRoom = 6;
    #endregion

    void Awake()
    {
        if (self == null)
        {
            self = this;

            Instance = this;
        }
        else
        {
            Debug.LogError("NetplayManager: Duplicate Instance, is this intentional?");
        }
    }

    public static void disconnect()
    {
        PhotonHandler.BestRegionCodeInPreferences = CloudRegionCode.none;

        PhotonNetwork.Disconnect();
    }


    /// <summary>
    /// True only while online and one of the two game modes is active; inFinishedMultiplayerGame
    /// adds that the level-passed screen is showing.
    /// </summary>
    public static bool inMultiplayerGame
    {
        get
        {
            return onlineMode && (Game_Scavenge.active || Game_Gather.active);
        }
    }

    public static bool inFinishedMultiplayerGame
    {
        get
        {
            return inMultiplayerGame && Moo_LevelPassed.isShowing;
        }
    }

    public static bool onlineMode
    {
        get
        {
            return _onlineMode;
        }
        set
        {
            if (Instance != null && Instance.obnoxiousDebug)
            {
                Debug.Log("NetplayManager: OnlineStatus=" + value);
            }

            // Setting false always calls disconnect, even when already offline; setting true only
            // raises the flag and connects nothing.
            if (value)
            {
                _onlineMode = true;
            }
            else
            {
                disconnect();

                _onlineMode = false;
            }
        }
    }

    public static string getExternalRoomName(string inString)
    {
        // Cuts at the first "__": "Happy Cat Fork__3" becomes "Happy Cat Fork"; a name without it
        // comes back unchanged.
        int indexOfEscape = inString.IndexOf("__");

        if (indexOfEscape > -1)
        {
            inString = inString.Substring(0, indexOfEscape);
        }

        return inString;
    }

    public static string getExternalName(string inString)
    {
        int indexOfEscape = inString.IndexOf("__");

        if (indexOfEscape > -1)
        {
            inString = inString.Substring(0, indexOfEscape);
        }

        return inString;
    }

    public static string getExternalName(int inPlayer)
    {
        PhotonPlayer[] allPlayers = PhotonNetwork.playerList; 

        string externalName = "Not Connected";

        // Scans every player with no early exit, so the last match wins; no match falls through as
        // "Not Connected".
        foreach (PhotonPlayer currentPlayer in allPlayers)
        {
            if (currentPlayer.ID == inPlayer)
            {
                externalName = currentPlayer.name;
            }
        }
        
        return getExternalName(externalName);
    }

    public static int numRoomsAvailable()
    {
        RoomInfo[] roomList = PhotonNetwork.GetRoomList();

        int openRooms = 0;
        
        foreach (RoomInfo room in roomList)
        {
            // openRooms is counted but not returned; the result is the total room count, full
            // rooms included, as callers index getRoomList() by it and show a full room's row disabled.
            if (room.open == true)
            {
                openRooms++;
            }
        }

        if (self != null && self.obnoxiousDebug)
        {
            Debug.Log("NPM: Num Rooms: " + roomList.Length);
        }

        // The debug count is the real count times four, matching the padded array getRoomList
        // returns.
        if (self != null && self.debugExtrarooms)
        {
            return roomList.Length * extraRoomsMultiplier;
        }

        return roomList.Length;
    }

    public static RoomInfo[] getRoomList()
    {
        RoomInfo[] roomList = PhotonNetwork.GetRoomList();

        if (self != null && self.debugExtrarooms)
        {
            System.Collections.Generic.List<RoomInfo> tempList = new System.Collections.Generic.List<RoomInfo>();

            // The whole list repeats in blocks: rooms A and B become A, B, A, B, A, B, A, B.
            for (int i = 0; i < extraRoomsMultiplier; i++)
            {
                foreach (RoomInfo room in roomList)
                {
                    tempList.Add(room);
                }
            }

            if (self != null && self.obnoxiousDebug)
            {
                Debug.Log("NPM: Returning " + tempList.Count + " rooms. (x" + extraRoomsMultiplier + ")");
            }

            return tempList.ToArray();
        }

        return roomList;
    }
}
