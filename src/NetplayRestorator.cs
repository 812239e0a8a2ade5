/*
 * Tracks PhotonViews it has instantiated and cleans them up as players join and leave. When a
 * player connects, it caches the local bike's view and owner IDs and sends them once on the next
 * serialize write. On read, it takes the same three values in order and checks them against its
 * list. Views owned by a departing player, or all listed views when this client leaves its room,
 * are handed to the local player and destroyed through Photon.
 */
using UnityEngine;
using System.Collections.Generic;

public class NetplayRestorator : Photon.MonoBehaviour
{
	
	public static NetplayRestorator self;
	int cachedID;
	int cachedOwnerID;
	
	bool shouldSendUpdate = false;
	
	public List<PhotonView> instantiatedViews = new List<PhotonView>();
	string cachedItem = string.Empty;
	
	public void OnPhotonPlayerConnected(PhotonPlayer other)
	{
		if( Motorcycle_Controller.self != null )
		{
			PhotonView carView = Motorcycle_Controller.self.gameObject.GetPhotonView();
			cachedID = carView.viewID;
			// These cached values wait for OnPhotonSerializeView, which sends them once and then
			// clears shouldSendUpdate.
			cachedOwnerID = carView.ownerId;
			cachedItem = "bob";
			shouldSendUpdate = true;
		}
	}
	
	bool lastInRoom = false;
	
	public void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		Debug.Log("NetplayRestorator: Player left, cleaning up their stuff");
		
		if( instantiatedViews.Count > 0 )
		for (int i = instantiatedViews.Count-1; i>=0; i--)
		{
			PhotonView pv = instantiatedViews[i];
			if( pv != null && pv.ownerId == player.ID )
			{
				Debug.Log("Found a match on "+pv);
				pv.ownerId = PhotonNetwork.player.ID;
				PhotonNetwork.Destroy(pv);
				instantiatedViews.RemoveAt(i);
			}
		}
		
	}
	
	public void Update()
	{
		// Catches the one frame where inRoom turns from true to false, using lastInRoom saved by
		// the previous Update.
		if (PhotonNetwork.inRoom == false && lastInRoom == true)
		{
			for (int i = 0; i < instantiatedViews.Count; i++)
			{
				PhotonView pv = instantiatedViews[i];
				if (pv != null)
				{
					Debug.Log ("NetplayRestorator: Destroying PhotonViews (left room) "+pv);
					pv.ownerId = PhotonNetwork.player.ID;
					PhotonNetwork.Destroy(pv);
				}
			}
			// The list is replaced after every live view in it has been destroyed.
			instantiatedViews = new List<PhotonView>();
		}
		
		lastInRoom = PhotonNetwork.inRoom;
	}
	
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			if( shouldSendUpdate )
			{
				Debug.Log("NetplayRestorator: updating other cars...");
				// The write order (name, view ID, owner ID) must match the three ReceiveNext calls
				// below.
				stream.SendNext(cachedItem);
				
				
				stream.SendNext(cachedID);
				stream.SendNext(cachedOwnerID);
				
				shouldSendUpdate = false;
			}
		}
		else
		{
			string newCarString = (string)stream.ReceiveNext();
			Debug.Log("NetplayRestorator: recieved name: "+newCarString);
			Debug.Log(" Got View ID "+stream.PeekNext());
			int viewID = (int)stream.ReceiveNext();
			Debug.Log(" Got Owner ID "+stream.PeekNext());
			int ownerID = (int)stream.ReceiveNext();
			
			bool alreadyInstantiated = false;
			
			foreach(PhotonView pView in instantiatedViews)
			{
				if( pView.viewID == viewID && pView.ownerId == ownerID )
				{
					Debug.Log("NetplayRestorator: This thing is already instantiated! "+viewID);
					alreadyInstantiated = true;
				}
			}
			
			bool disableDupeCars = false;
			if( !alreadyInstantiated && disableDupeCars )
			{
				GameObject newCar = PhotonNetwork.Instantiate(newCarString, new Vector3(-20,8,26), Quaternion.identity,0);
				newCar.name += typeof(NetplayRestorator).Name;
				
				Debug.Log("NetplayRestorator Created: "+newCar);
				
				PhotonView pView = newCar.GetComponent<PhotonView>();
				pView.viewID = viewID;
				pView.ownerId = ownerID;
				instantiatedViews.Add(pView);
				
				newCar.SetActive(true);
			}
			else
			{
				Debug.Log("NetplayRestorator: Lots of duped calls here?");
			}
		}
	}
}
