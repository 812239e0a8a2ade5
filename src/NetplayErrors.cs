/*
 * Turns a Photon networking message into the title and body text of an error message. The two
 * switches cover the same six messages; any other value falls to a generic title and body.
 */
using UnityEngine;

public class NetplayErrors : MonoBehaviour
{
    public static string getTitleForError(PhotonNetworkingMessage inMessage)
    {
        switch (inMessage)
        {
            case PhotonNetworkingMessage.OnConnectionFail:
                return "Connection error!";

            case PhotonNetworkingMessage.OnFailedToConnectToPhoton:
                return "Couldn't Connect!";

            case PhotonNetworkingMessage.OnPhotonCreateRoomFailed:
                return "Couldn't Create Room!";

            case PhotonNetworkingMessage.OnPhotonJoinRoomFailed:
                return "Couldn't Join Room!";

            // A failed random join shares its title with a failed direct join; only the bodies
            // differ.
            case PhotonNetworkingMessage.OnPhotonRandomJoinFailed:
                return "Couldn't Join Room!";

            // A disconnect is worded as leaving a room, with the body putting it down to idling.
            case PhotonNetworkingMessage.OnDisconnectedFromPhoton:
                return "Left Room!!";

            default:
                return "Error!";
        }
    }

    public static string getBodyForError(PhotonNetworkingMessage inMessage)
    {
        switch (inMessage)
        {
            case PhotonNetworkingMessage.OnConnectionFail:
                return "Please check your internet connection!";

            case PhotonNetworkingMessage.OnFailedToConnectToPhoton:
                // Both connection failures share the same body text.
                return "Please check your internet connection!";

            case PhotonNetworkingMessage.OnPhotonCreateRoomFailed:
                return "Try a different username or join another game!";

            case PhotonNetworkingMessage.OnPhotonJoinRoomFailed:
                return "It may have filled since you joined!";

            case PhotonNetworkingMessage.OnPhotonRandomJoinFailed:
                return "Rooms may be full, please try again!";

            case PhotonNetworkingMessage.OnDisconnectedFromPhoton:
                return "You've been idle for a while!";


            default:
                return "There was an unknown connection error!";
        }
    }
}
