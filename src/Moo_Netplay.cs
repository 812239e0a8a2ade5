/*
 * Runs the Photon online lobby menu: popUp turns on online mode, fills the name pickers and either
 * shows the login panel (already in the lobby) or connects to the best cloud server. safeUpdate
 * then polls the peer state every frame. While connecting it moves to the error or login panel; in
 * the lobby it tracks name picks, pending room errors and a room list refresh; once joined it
 * loads level 0. The Photon failure callbacks only raise static flags, which safeUpdate turns into
 * error panels and clearErrorFlags resets. roomPending marks a create or join request still
 * awaiting its result.
 */
using System;
using UnityEngine;
using System.Collections;

public class Moo_Netplay : MooMenu
{
    /// <summary>
    /// Set in Awake, so it holds the most recently woken instance.
    /// </summary>
    public static Moo_Netplay self;
    public bool debugOutput = false;
    public GameObject sub_connecting;
    public GameObject sub_login;
    public GameObject sub_error;
    private GameObject currentPanel;

    private bool errorState;
    private bool connecting;
    private bool roomPending;
    /// <summary>
    /// Static so it survives disconnect and reshow; set by reconnectToRoom, consumed once by
    /// setPanel when the login panel is reached.
    /// </summary>
    private static string cachedRoomName = string.Empty;

    public UILabel errorTitleLabel;
    public UILabel errorBodyLabel;

    public UIPopupList list1;
    public UIPopupList list2;
    public UIPopupList list3;
    public UILabel label1;
    public UILabel label2;
    public UILabel label3;
    public UILabel labelNewName;
    /// <summary>
    /// Mirror the pickers' lastIndex; safeUpdate compares them to spot a new pick.
    /// </summary>
    private int lastIndexOf1 = 0;
    private int lastIndexOf2 = 0;
    private int lastIndexOf3 = 0;
    public NetplayButtons sourceButton;
    private bool initialisedNameBoxes;
    private bool didSetRandomNames;
    /// <summary>
    /// Room names from the last poll joined into one string, e.g. rooms "A" and "B" give "AB".
    /// </summary>
    private string lastRoomList = string.Empty;
    private int roomFrameCount;

    public static  void show()
    {
        MooManager.show("moo_netplay");
    }

    void Awake()
    {
        self = this;
    }

    /// <summary>
    /// The lists are filled and synced to NetplayNames' current indexes only on the first call;
    /// every call then runs updateNameBoxes(true), which uses the stored indexes instead of reading
    /// the pickers.
    /// </summary>
    public void initNameBoxes()
    {
        if (!initialisedNameBoxes)
        {
            initialisedNameBoxes = true;
            list1.Clear();
            foreach (string name in NetplayNames.allFirstNames)
            {
                list1.AddItem(name);
            }
            list2.Clear();
            foreach (string name in NetplayNames.allMiddleNames)
            {
                list2.AddItem(name);
            }
            list3.Clear();
            foreach (string name in NetplayNames.allLastnames)
            {
                list3.AddItem(name);
            }
            NetplayNames.setPlayerNames(NetplayNames.currentFirstNameIndex, NetplayNames.currentMiddleNameIndex, NetplayNames.currentLastNameIndex);
            resetBoxValues();
        }
        updateNameBoxes(true);
    }

    void resetBoxValues()
    {
        // Copies NetplayNames' current indexes into both these fields and the lists' lastIndex, so
        // the next safeUpdate comparison sees no change.
        lastIndexOf1 = NetplayNames.currentFirstNameIndex;
        lastIndexOf2 = NetplayNames.currentMiddleNameIndex;
        lastIndexOf3 = NetplayNames.currentLastNameIndex;
        list1.lastIndex = lastIndexOf1;
        list2.lastIndex = lastIndexOf2;
        list3.lastIndex = lastIndexOf3;
        label1.text = NetplayNames.getFirstName(lastIndexOf1);
        label2.text = NetplayNames.getMiddleName(lastIndexOf2);
        label3.text = NetplayNames.getLastName(lastIndexOf3);
    }

    /// <summary>
    /// Unless skipFirstRead, takes the indexes from the pickers; then applies them to NetplayNames,
    /// the labels and PhotonNetwork.playerName.
    /// </summary>
    public void updateNameBoxes(bool skipFirstRead = false)
    {
        if (!skipFirstRead)
        {
            lastIndexOf1 = list1.lastIndex;
            lastIndexOf2 = list2.lastIndex;
            lastIndexOf3 = list3.lastIndex;
        }
        NetplayNames.setPlayerNames(lastIndexOf1, lastIndexOf2, lastIndexOf3);
        label1.text = NetplayNames.getFirstName(lastIndexOf1);
        label2.text = NetplayNames.getMiddleName(lastIndexOf2);
        label3.text = NetplayNames.getLastName(lastIndexOf3);
        PhotonNetwork.playerName = NetplayNames.getCurrentPlayerName();
    }

    public override void popUp() 
    {
        base.popUp();
        NetplayManager.onlineMode = true;
        initNameBoxes();
        // A random name is picked only on the first popUp; later ones keep the chosen name.
        if (!didSetRandomNames)
        {
            didSetRandomNames = true;
            buttonPressed("btn_randomname");
        }
        errorState = false;
        roomPending = false;
        setPanel(sub_connecting);
        // A room still joined is left before the lobby check below.
        if (PhotonNetwork.connectionStateDetailed == PeerState.Joined)
        {
            PhotonNetwork.LeaveRoom();
        }
        

        if (PhotonNetwork.connectionStateDetailed == PeerState.JoinedLobby)
        {
            setPanel(sub_login);
        }
        else
        {
            // connecting tells safeUpdate to watch for the lobby or a failure.
            PhotonNetwork.autoJoinLobby = true;
            PhotonNetwork.ConnectToBestCloudServer(NetplayManager.Instance.gameVersion);
            connecting = true;
        }
    }


    public static void reconnectToRoom ()
    {
        // Saves the current room's name (none in the lobby), disconnects, and reopens the lobby.
        // setPanel then rejoins that room once the login panel is reached.
        if (PhotonNetwork.inRoom || PhotonNetwork.insideLobby)
        {
            cachedRoomName = PhotonNetwork.inRoom ? PhotonNetwork.room.name : string.Empty;
            NetplayManager.disconnect();
            show();
        }
        else
        {
            // Outside a room and the lobby nothing is cached, so no rejoin happens later.
            cachedRoomName = string.Empty;
        }
    }


    public void updateRooms ()
    {
        NetplayButtons.clearButtons();
        if (debugOutput)
        {
            Debug.Log("updating rooms");
        }
        // Existing buttons are cleared and the hidden sourceButton is handed to
        // NetplayButtons.duplicateButton.
        sourceButton.gameObject.SetActive(false);
        NetplayButtons.duplicateButton(sourceButton, 97.68f);
    }

    /// <summary>
    /// Exactly one of the three panels is left active, and the error labels are filled only for
    /// sub_error. Reaching login refreshes rooms and, if a room name is cached, clears it before
    /// calling roomButton, so the rejoin is tried once.
    /// </summary>
    public void setPanel(GameObject inObj, string errorTitle = "", string errorBody = "")
    {
        if (inObj == sub_error)
        {
            errorTitleLabel.text = errorTitle;
            errorBodyLabel.text = errorBody;
        }
        sub_connecting.SetActive(false);
        sub_login.SetActive(false);
        sub_error.SetActive(false);
        inObj.SetActive(true);
        currentPanel = inObj;
        if (currentPanel == sub_login)
        {
            updateRooms();
            if (cachedRoomName != string.Empty)
            {
                string roomName = cachedRoomName;
                cachedRoomName = string.Empty;
                roomButton(roomName);
            }
        }
    }

    public override void safeUpdate()
    {
        // A boot is checked before any peer state, so it overrides every other branch.
        if (errorBooted)
        {
            clearErrorFlags();
            setPanel(sub_error, NetplayErrors.getTitleForError(PhotonNetworkingMessage.OnDisconnectedFromPhoton), NetplayErrors.getBodyForError(PhotonNetworkingMessage.OnDisconnectedFromPhoton));
        }
        else if (connecting)
        {
            // Disconnecting, disconnected or a failure flag while connecting shows the error panel
            // and clears connecting, so this branch runs once.
            if (PhotonNetwork.connectionStateDetailed == PeerState.Disconnecting ||
                PhotonNetwork.connectionStateDetailed == PeerState.Disconnected ||
                errorConnectingToPhoton)
            {
                clearErrorFlags();
                setPanel(sub_error, NetplayErrors.getTitleForError(PhotonNetworkingMessage.OnFailedToConnectToPhoton), NetplayErrors.getBodyForError(PhotonNetworkingMessage.OnFailedToConnectToPhoton));
                errorState = true;
                connecting = false;
                if (debugOutput)
                {
                    Debug.Log("erroring, use NetplayLogger for more details");
                }
            }
            else if (PhotonNetwork.connectionStateDetailed == PeerState.JoinedLobby)
            {
                connecting = false;
                roomPending = false;
                if (debugOutput)
                {
                    Debug.Log("Moo_Netplay: Connected To Master");
                }
                setPanel(sub_login);
            }
        }
        else if (PhotonNetwork.connectionStateDetailed == PeerState.JoinedLobby)
        {
            // A picker whose lastIndex differs from the stored value means the player chose a new
            // name part.
            if (list1.lastIndex != lastIndexOf1 || list2.lastIndex != lastIndexOf2 || list3.lastIndex != lastIndexOf3)
            {
                updateNameBoxes();
                labelNewName.text = TT.white(NetplayNames.getExternalName()) + TT.green(", good choice!");
                if (debugOutput)
                {
                    Debug.Log("name values should have changed");
                }
            }
            if (roomPending)
            {
                // Error priority: booted, create, join, random, then a generic message; a lone
                // errorConnectingToPhoton counts in pendingErrorFlag but has no own branch, so it
                // gets the generic text.
                if (pendingErrorFlag)
                {
                    roomPending = false;
                    if (errorBooted)
                    {
                        clearErrorFlags();
                        setPanel(sub_error, NetplayErrors.getTitleForError(PhotonNetworkingMessage.OnDisconnectedFromPhoton), NetplayErrors.getBodyForError(PhotonNetworkingMessage.OnDisconnectedFromPhoton));
                    }
                    else if (errorCreatingRoom)
                    {
                        clearErrorFlags();
                        setPanel(sub_error, NetplayErrors.getTitleForError(PhotonNetworkingMessage.OnPhotonCreateRoomFailed), NetplayErrors.getBodyForError(PhotonNetworkingMessage.OnPhotonCreateRoomFailed));
                    }
                    else if (errorJoiningRoom)
                    {
                        clearErrorFlags();
                        setPanel(sub_error, NetplayErrors.getTitleForError(PhotonNetworkingMessage.OnPhotonJoinRoomFailed), NetplayErrors.getBodyForError(PhotonNetworkingMessage.OnPhotonJoinRoomFailed));
                    }
                    else if (errorRandomJoin)
                    {
                        clearErrorFlags();
                        setPanel(sub_error, NetplayErrors.getTitleForError(PhotonNetworkingMessage.OnPhotonRandomJoinFailed), NetplayErrors.getBodyForError(PhotonNetworkingMessage.OnPhotonRandomJoinFailed));
                    }
                    else
                    {
                        clearErrorFlags();
                        setPanel(sub_error, "Error!", "Un unknown error occured, please try again with a different name!");
                    }
                }
            }
            else
            {
                // Polls on lobby frames 0, 40, 80 and so on, counted only with no room pending,
                // and skips while mouse button 0 is held. Rebuilds when the joined names changed
                // or are empty, so an empty lobby rebuilds at every poll.
                if (roomFrameCount % 40 == 0)
                {
                    if (!Input.GetMouseButton(0))
                    {
                        string thisRoomString = string.Empty;
                        RoomInfo[] thisList = NetplayManager.getRoomList();
                        for (int i = 0; i < NetplayManager.numRoomsAvailable(); i++)
                        {
                            thisRoomString += thisList[i].name;
                        }
                        if (thisRoomString != lastRoomList || thisRoomString == string.Empty)
                        {
                            updateRooms();
                        }
                        lastRoomList = thisRoomString;
                    }
                }
                roomFrameCount++;
            }
        }
        else if (PhotonNetwork.connectionStateDetailed == PeerState.Joined)
        {
            // Once a pending create or join lands, mode values are reset and Photon stops
            // dispatching incoming messages while level 0 loads.
            if (roomPending)
            {
                roomPending = false;
                Game_Scavenge.resetValues();
                Game_Gather.resetValues();
                PhotonNetwork.isMessageQueueRunning = false;
                LevelManager.LoadLevel(0);
            }
        }
        else if (errorState)
        {
            if (debugOutput)
            {
                Debug.Log("ES " + PhotonNetwork.connectionStateDetailed);
            }
        }
    }



    public void roomButton(string inString)
    {
        if (debugOutput)
        {
            Debug.Log("RoomButton: " + inString);
        }
        // safeUpdate clears this when the join lands or a flag is raised.
        roomPending = true;
        PhotonNetwork.JoinRoom(inString);
    }

    public override void buttonPressed(string inString)
    {
        if (inString == "dbg_1")
        {
            Debug.Log("Num Rooms " + NetplayManager.numRoomsAvailable());
            Debug.Log("ST " + PhotonNetwork.connectionStateDetailed);
        }
            
        if (inString == "dbg_2")
        {
            roomPending = true;
            // Room name is "tr " plus a number from 0 to 9998, as Range with ints excludes the
            // maximum.
            PhotonNetwork.CreateRoom("tr " + UnityEngine.Random.Range(0,9999), new RoomOptions() { maxPlayers = (byte)NetplayManager.self.maxPlayersPerRoom }, null);
        }

        if (inString == "Connect!")
        {
            
        }

        if (inString == "back_error")
        {
            show();
        }

        if (inString == "btn_exit")
        {
            Moo_Intro.show();
        }

        if (inString == "btn_randomname")
        {
            NetplayNames.setRandomNames();
            resetBoxValues();
            updateNameBoxes();
        }

        if (inString == "back_loading")
        {
            // Disconnects, then reshows so popUp connects again.
            NetplayManager.disconnect();
            show();
        }
        if (inString == "btn_newroomgather")
        {
            doNewRoom(true,false);
        }
        if (inString == "btn_newroomscavenge")
        {
            doNewRoom(false, true);
        }
        if (inString == "btn_newroom")
        {
            doNewRoom();
        }
        if (inString == "btn_refresh")
        {
            show();
        }
    }

    /// <summary>
    /// Builds "&lt;external name&gt;'s Room__&lt;current date and time&gt;", then appends
    /// "[isGather]" and/or "[isScavenger]"; the same two booleans go into the custom room
    /// properties. Error flags are cleared and the connecting panel shown after the create request.
    /// </summary>
    void doNewRoom (bool isGather = false, bool isScavenger = false)
    {
        string roomName = NetplayNames.getExternalName() + "'s Room__" + System.DateTime.Now;
        if (isGather)
        {
            roomName = roomName + "[isGather]";
        }
        if (isScavenger)
        {
            roomName = roomName + "[isScavenger]";
        }
        roomPending = true; PhotonNetwork.CreateRoom(roomName, new RoomOptions() { maxPlayers = (byte)NetplayManager.self.maxPlayersPerRoom, customRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "isGather", isGather }, { "isScavenger", isScavenger } } }, null);
        clearErrorFlags();
        setPanel(sub_connecting);
    }

    /// <summary>
    /// Resets all five flags; every branch that shows an error panel calls this first.
    /// </summary>
    public static void clearErrorFlags()
    {
        errorCreatingRoom = false;
        errorJoiningRoom = false;
        errorConnectingToPhoton = false;
        errorRandomJoin = false;
        errorBooted = false;
    }

    /// <summary>
    /// True when any of the five flags is set.
    /// </summary>
    public static bool pendingErrorFlag
    {
        get
        {
            return (errorCreatingRoom || errorJoiningRoom || errorConnectingToPhoton || errorRandomJoin || errorBooted);
        }
    }

    /// <summary>
    /// Static, raised by the Photon callbacks below and read only by safeUpdate.
    /// </summary>
    public static bool errorBooted;
    public static bool errorCreatingRoom;
    public static bool errorJoiningRoom;
    public static bool errorConnectingToPhoton;
    public static bool errorRandomJoin;

    // STATUS ERROR CREATING ROOM:
    public void OnPhotonCreateRoomFailed()
    {
        // Only raises the flag; the panel appears on the next lobby update while a room is
        // pending.
        errorCreatingRoom = true;
        if (debugOutput)
        {
            Debug.Log("Moo_Netplay: Room Create Failed");
        }
    }

    //STATUS ERROR JOINING ROOM:
    public void OnPhotonJoinRoomFailed(object[] cause)
    {
        errorJoiningRoom = true;
        if (debugOutput)
        {
            Debug.Log("Moo_Netplay: Room Join Failed");
        }
    }

    // STATUS ERROR RANDOM JOIN:
    public void OnPhotonRandomJoinFailed()
    {
        errorRandomJoin = true;
        if (debugOutput)
        {
            Debug.Log("Moo_Netplay: Random Join Failed");
        }
    }

    // BASIC CONNECTION ERROR:
    public void OnFailedToConnectToPhoton(object parameters)
    {
        errorConnectingToPhoton = true;
        if (debugOutput)
        {
            Debug.Log("Moo_Netplay: Failed To Connect");
        }
    }
}
