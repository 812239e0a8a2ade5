// Stand-in for Photon PUN's PhotonView, Photon.MonoBehaviour and the GameObject.GetPhotonView() extension.
using UnityEngine;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}

public class PhotonView : Photon.MonoBehaviour
{
	public int ownerId;
	// The component whose OnPhotonSerializeView is called for this view (set on the prefab).
	public Component observed;
	int mViewId;

	// As in PUN, a view ID carries its owner: ownerId = viewID / MAX_VIEW_IDS.
	public int viewID
	{
		get { return mViewId; }
		set { mViewId = value; ownerId = value / PhotonNetwork.MAX_VIEW_IDS; }
	}

	public bool isMine
	{
		get { return ownerId == PhotonNetwork.player.ID || (ownerId == 0 && PhotonNetwork.isMasterClient); }
	}

	public static PhotonView Find(int viewID)
	{
		if (viewID == 0) return null;
		foreach (PhotonView v in Object.FindObjectsOfType<PhotonView>())
			if (v != null && v.viewID == viewID) return v;
		return null;
	}
}

public static class Extensions
{
	public static PhotonView GetPhotonView(this GameObject go) { return go.GetComponent<PhotonView>(); }
}
