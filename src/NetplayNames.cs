/*
 * Builds the player's display name from three fixed word lists. The chosen indices live in static
 * fields and PlayerPrefs; getCurrentPlayerName loads them once per run, picking random ones on a
 * device's first run, then returns "First Middle Last" followed by "__", the Photon player ID when
 * connected, and the current time. The part before "__" is cached for getExternalName, and
 * NetplayManager strips the same separator for display.
 */
using UnityEngine;
using System;

public class NetplayNames : MonoBehaviour
{
    static readonly string[] firstNames = 
        new string[] { "Dusty", "Wrinkled", "Plastic", "Happy", "Chunky", "Speedy", "Grubby", "Laggy", "Jumpy", "Fluffy", "Smashy", "Shiny", "Froggy" };

    static readonly string[] middleNames = 
        new string[] { "Frog", "P.", "Leather", "Space", "Tuning", "Fudge", "Cat", "Butter", "Speed", "Biscuit", "Ferret", "Custard", "Drift", "Muscle", "Chrome" };

    static readonly string[] lastNames = 
        new string[] { "Bowl", "Sauce", "Face", "Shoes", "Fork", "Wrangler", "Wagon", "Machine", "Dog", "Frog", "Toad", "FrogToad", "Spork", "Hamster", "Racer"};

    public static int currentFirstNameIndex = 0;
    public static int currentLastNameIndex = 0;
    public static int currentMiddleNameIndex = 0;

    public static string[] allFirstNames
    {
        get
        {
            return firstNames;
        }
    }

    public static string[] allMiddleNames
    {
        get
        {
            return middleNames;
        }
    }

    public static string[] allLastnames
    {
        get
        {
            return lastNames;
        }
    }
    
    /// <summary>
    /// Either out-of-range side falls back to the first entry: getFirstName(20) and
    /// getFirstName(-1) both give "Dusty".
    /// </summary>
    public static string getFirstName(int index)
    {
        if (index < 0)
        {
            return firstNames[0];
        }

        if (index >= firstNames.Length)
        {
            return firstNames[0];
        }

        return firstNames[index];
    }

    public static string getMiddleName(int index)
    {
        if (index < 0)
        {
            return middleNames[0];
        }

        if (index >= middleNames.Length)
        {
            return middleNames[0];
        }

        return middleNames[index];
    }

    public static string getLastName(int index)
    {
        if (index < 0)
        {
            return lastNames[0];
        }

        if (index >= lastNames.Length)
        {
            return lastNames[0];
        }

        return lastNames[index];
    }
    
    /// <summary>
    /// Stores indices unchecked; bad values only fall back when read through the getters.
    /// </summary>
    public static void setPlayerNames(int inFirstName, int inMiddleName, int inLastName)
    {
        currentFirstNameIndex = inFirstName;
        currentMiddleNameIndex = inMiddleName;
        currentLastNameIndex = inLastName;

        PlayerPrefs.SetInt("firstName", inFirstName);
        PlayerPrefs.SetInt("middleName", inMiddleName);
        PlayerPrefs.SetInt("lastName", inLastName);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Integer Random.Range excludes its maximum, so each index lies within its list.
    /// </summary>
    public static void setRandomNames()
    {
        setPlayerNames(UnityEngine.Random.Range(0, firstNames.Length),
            UnityEngine.Random.Range(0, middleNames.Length),
            UnityEngine.Random.Range(0, lastNames.Length));
    }
    #region External Name

    static string _externalName = string.Empty;

    public static string getExternalName()
    {
        // Called for its side effect of refreshing _externalName; before the first call it is
        // empty.
        getCurrentPlayerName();

        return _externalName;
    }

    static bool loadedName = false;
    #endregion

    public static string getCurrentPlayerName()
    {
        if (loadedName == false)
        {
            // gotCachedName marks that indices were saved once, so the random pick happens on the
            // first run only.
            bool gotCachedName = PlayerPrefs.GetInt("gotCachedName", 0) > 0;

            if (gotCachedName == false)
            {
                PlayerPrefs.SetInt("gotCachedName", 1);

                setRandomNames();

                PlayerPrefs.Save();
            }

            // Read back from PlayerPrefs even right after setRandomNames, so the stored values are
            // what count.
            currentFirstNameIndex = PlayerPrefs.GetInt("firstName");
            currentMiddleNameIndex = PlayerPrefs.GetInt("middleName");
            currentLastNameIndex = PlayerPrefs.GetInt("lastName");

            loadedName = true;
        }

        string fullName =
            getFirstName(currentFirstNameIndex) + " " +
            getMiddleName(currentMiddleNameIndex) + " " +
            getLastName(currentLastNameIndex);

        _externalName = fullName;
        
        fullName += "__"; // Escape char

        if (PhotonNetwork.connected)
        {
            fullName += PhotonNetwork.player.ID;
        }

        // No separator follows the ID, so a connected player 3 gets "Happy Cat Fork__3" then the
        // local time text directly.
        fullName += DateTime.Now.ToString();

        return fullName;
    }
}
