// Stand-in for Photon PUN's PhotonHandler: the hidden object whose Update delivers the cloud's replies and runs serialization, while the
// message queue runs.
using UnityEngine;

public class PhotonHandler : MonoBehaviour
{
	const int serializeEveryFrames = 6;   // PUN's default of 10 sends a second, at 60 frames a second

	static CloudRegionCode bestRegion = CloudRegionCode.none;
	int frames;

	public static CloudRegionCode BestRegionCodeInPreferences { get { return bestRegion; } set { bestRegion = value; } }

	public void Update()
	{
		if (!PhotonNetwork.isMessageQueueRunning) return;
		PhotonNetwork.Tick();
		if (++frames % serializeEveryFrames == 0) PhotonNetwork.RunViewUpdate();
	}
}
