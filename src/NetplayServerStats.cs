/*
 * Each frame, builds a status string and writes it to a UILabel. If the label is not assigned,
 * Awake looks for it among the direct children. Inside a room the string shows the room name and,
 * optionally, the player count and ping. Without a room it shows a not-connected message in online
 * mode, or an offline-mode note otherwise.
 */
using UnityEngine;

public class NetplayServerStats : MonoBehaviour
{
	public UILabel myFont;
	
	public bool numPlayers = false;
	public bool serverPing = false;
	
	void Awake()
	{
		if( myFont == null )
		{
			foreach (Transform child in transform)
			{
				if( child.GetComponent<UILabel>() != null )
				{
					// With several labelled children, the last one found wins.
					myFont = child.GetComponent<UILabel>();
				}
			}
		}
	}
	
	string myLastString = string.Empty;
	
	void Update()
	{
		if( myFont != null )
		{
			string newString = string.Empty;
			if( PhotonNetwork.room != null )
			{
				newString = NetplayButtons.blue(NetplayManager.getExternalRoomName(PhotonNetwork.room.name));
				
				if( numPlayers && PhotonNetwork.room != null )
				{
					// A full room shows the player count in red.
					if( PhotonNetwork.room.playerCount != PhotonNetwork.room.maxPlayers )
					{
						newString += "\n Players: "+NetplayButtons.blue(PhotonNetwork.room.playerCount.ToString())+TT.white("/")+NetplayButtons.blue( PhotonNetwork.room.maxPlayers.ToString() );
					}
					else
					{
						newString += "\n Players: "+NetplayButtons.red(PhotonNetwork.room.playerCount.ToString())+TT.white("/")+NetplayButtons.blue( PhotonNetwork.room.maxPlayers.ToString() );
					}
				}
				
				if( serverPing )
				{
					int curPing = PhotonNetwork.GetPing();
					
					// Ping colours are red above 150 ms, white from 101 to 150, and green
					// otherwise, e.g. 120 ms shows white.
					if( curPing > 150 )
					{
						newString += "  Ping: "+NetplayButtons.red(curPing.ToString())+"ms";
					}
					else if( curPing > 100 )
					{
						newString += "  Ping: "+NetplayButtons.white(curPing.ToString())+"ms";
					}
					else
					{
						newString += "  Ping: "+NetplayButtons.green(curPing.ToString())+"ms";
					}
				}
				
			}
			else if( NetplayManager.onlineMode )
			{
				newString = TT.red("You are not connected!")+"\n"+TT.green("Please try again!");
			}
			else
			{
				newString = TT.green("Offline Mode!");
			}
			
			if( myLastString != newString )
			{
				myFont.text = newString;
			}
		}
	}
}
