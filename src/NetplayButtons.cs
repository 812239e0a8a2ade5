/*
 * Builds the room browser: duplicateButton destroys the previous rows, clones a template row once
 * per room NetplayManager reports, stacks the clones downward and fills each one's labels, enabled
 * flag and roomName from that room's info. The static currentButtonList owns the clones until the
 * next rebuild. A clicked row passes its roomName to Moo_Netplay.self.roomButton.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NetplayButtons : MonoBehaviour
{
    public const string startTag = "[";
    public const string endStartTag = "]";
    public const string closeTag = "[-]";

    [HideInInspector]
    public bool requiresUpdate = false;

    [HideInInspector]
    public bool isEnabled = false;

    [HideInInspector]
    public string topLabel = "Loading...";

    [HideInInspector]
    public string bottomlabel = "Loading...";

    [HideInInspector]
    public string roomName = string.Empty;

    public float ySpacing = 40.0f;

    #region Prefab Operations
    /// <summary>
    /// The only record of the clones; a clone missing from it survives clearButtons.
    /// </summary>
    public static List<NetplayButtons> currentButtonList = new List<NetplayButtons>();

    public static void clearButtons()
    {
        // DestroyImmediate removes the rows at once, so the rows that duplicateButton builds right
        // after never sit beside old ones.
        foreach (NetplayButtons button in currentButtonList)
        {
            DestroyImmediate(button.gameObject);
        }

        currentButtonList = new List<NetplayButtons>();
    }


    public static bool duplicateButton(NetplayButtons sourceButton, float yOffset)
    {
        // Clearing first means a call that finds no rooms leaves an empty browser and returns
        // false.
        clearButtons();

        int availableRooms = NetplayManager.numRoomsAvailable();

        if (availableRooms == 0)
        {
            return false;
        }

        // Indexed up to availableRooms, relying on both NetplayManager calls applying the same
        // debug multiplier to GetRoomList.
        RoomInfo[] roomList = NetplayManager.getRoomList();

        for (int i = 0; i < availableRooms; i++)
        {
            GameObject newInstance = (GameObject)GameObject.Instantiate(sourceButton.gameObject);

            NetplayButtons instanceButtonScript = newInstance.GetComponent<NetplayButtons>();

            currentButtonList.Add(instanceButtonScript);

            newInstance.transform.parent = sourceButton.transform.parent;
            newInstance.transform.localPosition = sourceButton.transform.localPosition;
            newInstance.transform.localScale = sourceButton.transform.localScale;

            // Half a spacing below the template, then one spacing per index: with yOffset 40, rows
            // land at -20, -60, -100 on the local y axis.
            instanceButtonScript.transform.localPosition += Vector3.up * (-yOffset * i + (-yOffset * 0.5f));

            RoomInfo currentRoom = roomList[i];
            

            // Defaults kept when the room info is null: a disabled row with error text and a
            // placeholder room name.
            bool isEnabled = false;
            string topString = "error!";
            string bottomString = "error!";
            string finalRoomName = "name";

            if (currentRoom != null)
            {

                bool playersFull = (currentRoom.playerCount == currentRoom.maxPlayers);

                string externalName = NetplayManager.getExternalRoomName(currentRoom.name);

                bool isScavenger = (currentRoom.name.IndexOf("[isScavenger]") > -1);
                bool isGather = (currentRoom.name.IndexOf("[isGather]") > -1);

                string modeString = "[FFFF88](Freeplay)[-]  ";

                if (isScavenger)
                {
                    modeString = "[88FFFF](Scavenger)[-]  ";
                }

                // Gatherer is checked last, so a name with both tags shows Gatherer; a name with
                // neither stays Freeplay.
                if (isGather)
                {
                    modeString = "[88FFFF](Gatherer)[-]  ";
                }

                if (playersFull)
                {
                    isEnabled = false;
                    topString = red(externalName + " (Full)");
                    bottomString = modeString + "Players: " + red(currentRoom.playerCount.ToString()) + white("/") + red(currentRoom.maxPlayers.ToString());
                    // A full row gets a random roomName instead of the room's name, so clicking it
                    // hands roomButton that string.
                    finalRoomName = "Random " + UnityEngine.Random.Range(0, 99999999);
                }
                else
                {
                    isEnabled = true;
                    topString = externalName + TT.green(" (OK!)");
                    bottomString = modeString + "Players: " + green(currentRoom.playerCount.ToString()) + white(" / ") + green(currentRoom.maxPlayers.ToString());
                    finalRoomName = currentRoom.name;
                }
            }
            else
            {
                Debug.LogError("NetplayButtons: Couldn't get info for room id " + i);
            }

            instanceButtonScript.isEnabled = isEnabled;
            instanceButtonScript.topLabel = topString;
            instanceButtonScript.bottomlabel = bottomString;
            instanceButtonScript.requiresUpdate = true;
            instanceButtonScript.roomName = finalRoomName;

            newInstance.SetActive(true);
        }

        return true;
    }
    #endregion

    /// <summary>
    /// NGUI sends OnClick to the pressed row, which joins the room it was given.
    /// </summary>
    void OnClick()
    {
        // roomName here is the full room name for open rows, a random string for full ones, or
        // "name" if room info was missing.
        Moo_Netplay.self.roomButton(roomName);
    }

    #region Colour Functions
    /// <summary>
    /// Each helper wraps its input in an NGUI colour tag and closeTag, so red("3") gives
    /// "[F83636]3[-]".
    /// </summary>
    public static string blue(string inString)
    {
        return ("[DFC960]" + inString + closeTag);
    }

    public static string black(string inString)
    {
        return ("[000000]" + inString + closeTag);
    }

    public static string white(string inString)
    {
        return ("[FFFFFF]" + inString + closeTag);
    }

    public static string slate(string inString)
    {
        return ("[181818]" + inString + closeTag);
    }

    public static string grey(string inString)
    {
        return ("[666666]" + inString + closeTag);
    }

    public static string green(string inString)
    {
        return ("[40EE40]" + inString + closeTag);
    }

    public static string red(string inString)
    {
        return ("[F83636]" + inString + closeTag);
    }
    #endregion
}
