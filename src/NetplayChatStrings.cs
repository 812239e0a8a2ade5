/*
 * Holds the fixed list of chat lines offered to players: allValues hands out the array itself,
 * getString maps an index to a line with error strings outside the range, and getIndex does the
 * reverse lookup.
 */
using UnityEngine;

public class NetplayChatStrings : MonoBehaviour
{
    const string errorIndexLow = "Negative Index Error!";
    const string errorIndexHi = "High Index error!";

    static readonly string[] chatLines = 
        new string[] { "Hello!", "Goodbye!", "Stop!", "Yes!", "No!", "OK!", "Wait!", "Come back!", "Follow me!", "Can't catch me!", "Follow me!", "Can you find me?", "I used to be a tiger!"};

    public static string[] allValues
    {
        get
        {
            return chatLines;
        }
    }

    public static string getString(int index)
    {
        if (index < 0)
        {
            return errorIndexLow;
        }

        if (index >= chatLines.Length)
        {
            return errorIndexHi;
        }

        return chatLines[index];
    }

    /// <summary>
    /// Returns the first match, so "Follow me!" gives 8 though it also sits at 10; unknown text
    /// gives -1.
    /// </summary>
    public static int getIndex(string inString)
    {
        for (int i = 0; i < chatLines.Length; i++)
        {
            if (chatLines[i] == inString)
            {
                return i;
            }
        }

        return -1;
    }
}
