/*
 * Tracks Photon lobby and room events: each handler updates the static inLobby and inRoom flags,
 * reads a per-event counter from PlayerPrefs, sends a "NET ..." line through logFunc, echoes it
 * with Debug.Log when debugLogs is on, then stores the counter plus one. The line carries the
 * count before the increment, so the first join on a device logs 0. logFunc is set in the first
 * instance's Awake, which must run before any handler or the delegate call throws.
 */
using UnityEngine;

public class NetplayLogger : MonoBehaviour
{
    public delegate void LogDelegate(string inValue); // Google Analytics style delegate

    /// <summary>
    /// Shared by all instances; null until some logger's Awake has run.
    /// </summary>
    public static LogDelegate logFunc; 

    public static bool initialised = false;

    /// <summary>
    /// Per instance, unlike the flags, so each logger decides for itself whether to echo to the
    /// console.
    /// </summary>
    public bool debugLogs = false; //Set in editor

    public static bool lobbyUpdatePending = true;

    public static bool inLobby = false;
    public static bool inRoom = false;

    void Awake()
    {
        // The flag and logFunc are static, so the first logger instance sets logFunc for every
        // later one.
        if (initialised == false)
        {
            initialised = true;

            logFunc = new LogDelegate(GoogleAnalytics.LogEvent);
        }
    }

    /// <summary>
    /// Returns and logs the two flags, for example " inLobby: True  inRoom False".
    /// </summary>
    public static string dumpStats()
    {
        string tempString = " inLobby: " + inLobby + "  inRoom " + inRoom;

        Debug.Log(tempString);

        return tempString;
    }
    
    public void OnJoinedRoom()
    {
        inRoom = true;
        inLobby = false;

        // Missing keys read as 0; the key names here must stay the same or the counts restart.
        int currentCount = PlayerPrefs.GetInt("NET rooms joined", 0);

        string str = "NET Joined Room: " + currentCount;

        logFunc(str);

        if (debugLogs)
        {
            Debug.Log(str);
        }

        PlayerPrefs.SetInt("NET rooms joined", currentCount +1);
    }
    /// <summary>
    /// Leaves inLobby as it is, so leaving a room does not mark the player back in a lobby; only
    /// OnJoinedLobby sets it.
    /// </summary>
    public void OnLeftRoom()
    {
        inRoom = false;

        int currentCount = PlayerPrefs.GetInt("NET rooms left", 0);

        string str = "NET Left Room: " + currentCount;

        logFunc(str);

        if (debugLogs)
        {
            Debug.Log(str);
        }

        PlayerPrefs.SetInt("NET rooms left", currentCount + 1);
    }

    public void OnJoinedLobby()
    {
        inLobby = true;
        inRoom = false;

        int currentCount = PlayerPrefs.GetInt("NET lobbies joined", 0);

        string str = "NET Joined Lobby: " + currentCount;

        logFunc(str);

        if (debugLogs)
        {
            Debug.Log(str);
        }

        PlayerPrefs.SetInt("NET lobbies joined", currentCount + 1);
    }
    public void OnLeftLobby()
    {
        inLobby = false;

        int currentCount = PlayerPrefs.GetInt("NET lobbies left", 0);

        string str = "NET Left Lobby: " + currentCount;

        logFunc(str);

        if (debugLogs)
        {
            Debug.Log(str);
        }

        PlayerPrefs.SetInt("NET lobbies left", currentCount + 1);
    }

    /// <summary>
    /// Creation failures only count and log; neither flag changes, unlike a failed random join,
    /// which clears inRoom.
    /// </summary>
    public void OnPhotonCreateRoomFailed()
    {
        int currentCount = PlayerPrefs.GetInt("NET roomCreationFails", 0);

        string str = "NET Room Creation Failed x"+currentCount;

        logFunc(str);

        if (debugLogs)
        {
            Debug.Log(str);
        }

        PlayerPrefs.SetInt("NET roomCreationFails", currentCount + 1);
    }

    public void OnPhotonJoinRoomFailed(object[] cause)
    {
        int currentCount = PlayerPrefs.GetInt("NET roomJoinFails", 0);

        string str = "NET Room Join Failed x" + currentCount;

        logFunc(str);

        if (debugLogs)
        {
            Debug.Log(str);
        }

        PlayerPrefs.SetInt("NET roomJoinFails", currentCount + 1);
    }

    public void OnPhotonRandomJoinFailed()
    {
        inRoom = false;

        int currentCount = PlayerPrefs.GetInt("NET roomRandomJoinFails", 0);

        string str = "NET Random Room Join Failed x" + currentCount;

        logFunc(str);

        if (debugLogs)
        {
            Debug.Log(str);
        }

        PlayerPrefs.SetInt("NET roomRandomJoinFails", currentCount + 1);
    }

    public void OnCreatedRoom()
    {

        int currentCount = PlayerPrefs.GetInt("NET roomCreated", 0);

        string str = "NET Room Created: " + currentCount;

        logFunc(str);

        if (debugLogs)
        {
            Debug.Log(str);
        }

        PlayerPrefs.SetInt("NET roomCreated", currentCount + 1);
    }

    private static int updateCount = 0;

    /// <summary>
    /// Counts in a static field that is not persisted and never goes through logFunc, so these
    /// updates only reach the console.
    /// </summary>
    public void OnLobbyStatisticsUpdate()
    {
        string str = "NET Lobby stats update: " + updateCount;

        updateCount++;

        if (debugLogs)
        {
            Debug.Log(str);
        }
    }

    public void OnDisconnectedFromPhoton()
    {
        inRoom = false;
        inLobby = false;

        int currentCount = PlayerPrefs.GetInt("NET disconnected", 0);

        string currentString = "NET disconnected: " + currentCount;

        logFunc(currentString);

        if (debugLogs)
        {
            Debug.Log(currentString);
        }

        PlayerPrefs.SetInt("NET disconnected", currentCount + 1);
    }

    /// <summary>
    /// Sends two lines: the counter, then the failure parameters as text; the counter is stored
    /// only after both.
    /// </summary>
    public void OnFailedToConnectToPhoton(object parameters)
    {
        inRoom = false;
        inLobby = false; 

        int currentCount = PlayerPrefs.GetInt("NET failedToConnect", 0);

        string currentString = "NET failedToConnect: " + currentCount;

        logFunc(currentString);

        if (debugLogs)
        {
            Debug.Log(currentString);
        }
        
        currentString = "NET disconnectedreason: " + parameters;

        logFunc(currentString);

        if (debugLogs)
        {
            Debug.Log(currentString);
        }

        PlayerPrefs.SetInt("NET failedToConnect", currentCount + 1);
    }
}
