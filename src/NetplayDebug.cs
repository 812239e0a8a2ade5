/*
 * Logs Photon room and connection callbacks for one object, each prefixed with the object's name,
 * but only while netplayEnabled is set; every handler returns at once otherwise. The object
 * survives scene loads so logging continues across them.
 */
using UnityEngine;

public class NetplayDebug : MonoBehaviour
{

    public void Awake()
    {
        // Without this the logger would be destroyed on the next scene load and its callbacks
        // would stop.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Off by default; being public it can be set in the inspector.
    /// </summary>
    public bool netplayEnabled = false;

    // Photon Logs
    
    public void OnJoinedRoom()
    {
        if (netplayEnabled == false)
        {
            return;
        }

        Debug.Log(gameObject.name + ":: OnJoinedRoom");
    }

    public void OnPhotonCreateRoomFailed()
    {
        if (netplayEnabled == false)
        {
            return;
        }

        Debug.Log(gameObject.name + ":: OnPhotonCreateRoomFailed got called. This can happen if the room exists (even if not visible). Try another room name.");
    }

    public void OnPhotonJoinRoomFailed(object[] cause)
    {
        if (netplayEnabled == false)
        {
            return;
        }

        Debug.Log(gameObject.name + ":: OnPhotonJoinRoomFailed got called. This can happen if the room is not existing or full or closed.");
        Debug.Log("Cause: " + cause);
    }

    public void OnPhotonRandomJoinFailed()
    {
        if (netplayEnabled == false)
        {
            return;
        }

        Debug.Log(gameObject.name + ":: OnPhotonRandomJoinFailed got called. Happens if no room is available (or all full or invisible or closed). JoinrRandom filter-options can limit available rooms.");
    }

    public void OnCreatedRoom()
    {
        if (netplayEnabled == false)
        {
            return;
        }

        Debug.Log(gameObject.name + ":: OnCreatedRoom");
    }

    public void OnDisconnectedFromPhoton()
    {
        if (netplayEnabled == false)
        {
            return;
        }

        Debug.Log(gameObject.name + ":: Disconnected from Photon.");
    }

    public void OnFailedToConnectToPhoton(object parameters)
    {
        if (netplayEnabled == false)
        {
            return;
        }

        // Also reads the peer's server address, so this handler touches
        // PhotonNetwork.networkingPeer whenever logging is on.
        Debug.Log(gameObject.name + ":: OnFailedToConnectToPhoton. StatusCode: " + parameters + " ServerAddress: " + PhotonNetwork.networkingPeer.ServerAddress);
    }
}
