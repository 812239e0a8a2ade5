#region Using Directives

using System;
using UnityEngine;

#endregion

// Require a UIPopupList in the same object
[RequireComponent(typeof(UIPopupList))]
public class NetplayChat : MonoBehaviour
{
    #region Serialised Fields

    public UIPopupList uiList;
    #endregion

    #region Private Fields

    // Pending messages waiting to be sent

    private static string _pendingChatMessage = string.Empty;

    // Last time a message was sent (for spam prevention)

    private float _timeOfLastMessage;
    #endregion

    #region Public Fields

    public static NetplayChat Instance;
    #endregion

    #region Unity Methods

    public void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Debug.LogError("NetplayChat: Duplicate Instance. You might want to fix that");
        }
    }

    public void Start()
    {
        if (uiList == null)
        {
            uiList = GetComponent<UIPopupList>();
        }
        
            // The dropdown shows only the preset phrases; anything set on it beforehand is
            // cleared.
            uiList.Clear();

            // Use the strings to populate the list
            
            foreach (string chatString in NetplayChatStrings.allValues)
            {
                uiList.AddItem(chatString);
            }
        
    }
    #endregion

    #region Public Methods

    // Send a string
    
    public static void sendChatMessage(string inString)
    {
        // Calls made before an instance exists are dropped.
        if (Instance != null)
        {
            _pendingChatMessage =inString;
        }
    }

    // Check if a message is pending
    
    public static bool isChatMessageWaiting
    {
        get
        {
            if (Instance != null)
            {
                // An empty string means no message, so an empty phrase can never be sent.
                return (_pendingChatMessage != string.Empty);
            }
            else
            {
                return false;
            }
        }
    }

    // Retrieve and clear message
    
    public static string getAndClearChatMessage()
    {
        if (Instance != null)
        {
            string tempString = _pendingChatMessage;

            _pendingChatMessage = string.Empty;

            return tempString;
        }
        else
        {
            // Without an instance this returns a text, not an empty string, so callers must check
            // isChatMessageWaiting first.
            return "Missing Chat Instance";
        }
    }

    // When the list is updated

    public void listUpdated()
    {
        // Firstly, check we are online
        
        if (NetplayManager.onlineMode)
        {
            // Check the flood timer.. only allow every 3 seconds
            if (Time.time > _timeOfLastMessage + 3.0f)
            {
                _timeOfLastMessage = Time.time;
                
                _pendingChatMessage = uiList.value;
            }
            else
            {
                _pendingChatMessage = "[LOCAL]" + NetplayButtons.red("You are sending messages too fast!");
            }
        }
        else
        {
            Instructor.flash("Go online to chat!", string.Empty, false);
        }
    }

    public static void sendTestMessage()
    {
        _pendingChatMessage = "TEST MESSAGE! " + DateTime.Now.ToString();
    }
    #endregion
}
