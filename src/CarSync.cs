/*
 * Keeps one motorcycle in step across a Photon room. Start decides whether the car is driven on
 * this client or copies a remote owner's car. Update shows welcome, chat and join messages. Chat
 * text, coin pickups, spawn lists and weapon launches wait in fields until the next
 * OnPhotonSerializeView write. That write packs physics, sound, skid and wheel state and coin-mode
 * round data in a fixed order, and the read branch must consume it in the same order.
 */
using UnityEngine;


public class CarSync : NetplaySync
{
	/// <summary>
	/// Optional. When set on a remote car, Start binds it to the car's object and its owner ID.
	/// </summary>
	public NetplayLabel nameLabel;

	public override void Awake()
	{
		base.Awake();
	}
	
	/// <summary>
	/// Set once the local car's welcome has been shown, so Update shows it only once for this
	/// component.
	/// </summary>
	private bool doneInitialWelcome = false;
	private Motorcycle_Controller motorcycleController;
	private CDestroy myCObject;


	/// <summary>
	/// Chat typed here. The next stream write sends it and then resets it to empty, and empty means
	/// there is nothing to send.
	/// </summary>
	private string outgoingChatString = string.Empty;
	/// <summary>
	/// Chat received for this remote car. Update shows it and then resets it to empty.
	/// </summary>
	private string incomingChatString = string.Empty;

	/// <summary>
	/// Set when a player joins during a coin mode. The next write then sends the collected-coin
	/// list and clears this flag.
	/// </summary>
	private bool mustUpdateSpawnList = false;
	public override void Start ()
	{
		base.Start();

		motorcycleController = (Motorcycle_Controller)GetComponent(typeof(Motorcycle_Controller));	
		
		// The car is driven here if this client owns it, or there is no live connection, or online
		// mode is off. Otherwise it is a copy of another player's car.
		if( photonView.isMine || !PhotonNetwork.connected || !NetplayManager.onlineMode)
		{
			motorcycleController.isNetworkVehicle = false;
			
			motorcycleController.enabled = true;
			
			// Resumes network messages. Game_Gather.resetLevel pauses the queue before a level
			// load, so updates wait until the local car exists.
			PhotonNetwork.isMessageQueueRunning = true;

			if(!NetplayManager.onlineMode)
			{
				GetComponent<CDestroy>().enabled = true;
				// Offline the sync component has nothing to do, so it is removed at once and the
				// controller runs alone.
				DestroyImmediate(this);
			}
			else
			{
				GetComponent<CDestroy>().enabled = true;
			}
		}
		else
		{
			// On a remote car the controller stops simulating, and values from the stream drive
			// its position and visuals instead.
			motorcycleController.isNetworkVehicle = true;
			
			motorcycleController.enabled = false;

			Suspension[] suspensions = GetComponentsInChildren<Suspension>();
			foreach(Suspension suspension in suspensions)
			{
				hideAIParts(suspension.transform);
			}

			motorcycleController.suspensionFL.initWheelMesh(true);
			motorcycleController.suspensionFR.initWheelMesh(true);
			motorcycleController.suspensionRL.initWheelMesh(true);
			motorcycleController.suspensionRR.initWheelMesh(true);

			// Gravity is off so the remote body does not fall between updates. Its motion comes
			// only from the received values.
			rigidbody.useGravity = false;

			// CDestroy is enabled only on the car driven here and stays disabled on copies.
			GetComponent<CDestroy>().enabled = false;

			if(nameLabel != null)
			{
				nameLabel.initialise(gameObject, photonView.ownerId);
			}
		}
	}



	private void hideAIParts(Transform inTransform)
	{
		foreach (Transform trans in inTransform)
		{
			hideAIParts(trans);
		}
	}

	/// <summary>
	/// Packs a 0..1 value into one byte after clamping, so -0.2 gives 0 and 1.3 gives 255. For
	/// example, 0.5 becomes 127.5, is truncated to 127, and byteToFloat reads it back as 127/255,
	/// about 0.498.
	/// </summary>
	byte floatToByte(float inFloat)
	{
		float val = inFloat;
		
		if( val < 0)
		{
			val = 0;
		}
		if( val > 1)
		{
			val = 1;
		}
		
		val *= 255;
		val = (int)val&0xff; //try to cap to 255
		return (byte)val;
	}
	/// <summary>
	/// Takes a value already shifted down from a packed int. The cast keeps only its low eight
	/// bits.
	/// </summary>
	float intbyteToFloat(int inByte)
	{
		return byteToFloat((byte)inByte);
	}

	float byteToFloat(byte inByte)
	{
		float val = inByte;
		val /= 255;
		
		return val;
	}

	bool intbyteToBool(int inByte)
	{
		return byteToBool((byte)inByte);
	}
	
	/// <summary>
	/// Any nonzero byte reads as true.
	/// </summary>
	bool byteToBool(byte inByte)
	{
		return (inByte>0)?true:false;
	}

	byte boolToByte(bool inVal)
	{
		return (inVal)?(byte)1:(byte)0;
	}

	/// <summary>
	/// Messages and welcome text are shown only while a level is playing online and this object has
	/// a PhotonView.
	/// </summary>
	bool readyForChatMessage
	{
		get { return LevelManager.playing && NetplayManager.onlineMode && photonView != null; }
	}

	public override void Update()
	{
		base.Update();

		// The welcome waits until the local car first touches the ground.
		if(readyForChatMessage && !doneInitialWelcome)
		{
			if( photonView.isMine && motorcycleController != null  && motorcycleController.isGrounded)
			{
				doneInitialWelcome = true;

				Instructor.flash("Welcome, " + TT.blue(NetplayNames.getExternalName()) + "!");
			}

		}

		if(readyForChatMessage)
		{
			// Only the owner's component takes from the shared chat queue, so each message is
			// taken once and not by every car's component.
			if(NetplayChat.isChatMessageWaiting && photonView.isMine)
			{
				string message = NetplayChat.getAndClearChatMessage();

				// A "[LOCAL]" prefix, seven characters long, marks text meant for this screen
				// only. The prefix is stripped and the text is never sent.
				if(message.IndexOf("[LOCAL]") == 0)
				{
					Instructor.flash(message.Substring(7));
				}
				else
				{				
					// Held until the next OnPhotonSerializeView write. A second message typed
					// before then replaces this one.
					outgoingChatString = message;
					Instructor.flash("-> " + TT.green("Me") + ": " + outgoingChatString);
				}
			}
		}

		
		// look for txt
		if(readyForChatMessage)
		{
			// Only remote copies show received text, prefixed with the owner's name. The text may
			// also be a coin notice set by the read branch.
			if((incomingChatString != string.Empty) && !photonView.isMine)
			{
				string printName = TT.green(NetplayManager.getExternalName(photonView.ownerId));

				string message = printName + ": " + incomingChatString;				
				Instructor.flash(message);
				incomingChatString = string.Empty;
			}
		}

		//testing
		if(Input.GetKeyDown (KeyCode.Y))
		{
			// Debug key: Y asks NetplayChat to send a test message.
			Debug.Log("sending test message");
			NetplayChat.sendTestMessage();
		}
	}
	
	public void OnPhotonPlayerConnected(PhotonPlayer other)
	{
		if(readyForChatMessage)
		{
			Instructor.flash("Player Joined: " + TT.blue(NetplayManager.getExternalName(other.ID)));

			// Only the coin modes need a new player brought up to date with which coins are
			// already collected.
			mustUpdateSpawnList = Game_Scavenge.active || Game_Gather.active;
		}
	}
	
	public void OnPhotonPlayerDisconnected(PhotonPlayer other)
	{
		if(readyForChatMessage)
		{
			Instructor.flash("Player Left: " + TT.blue(NetplayManager.getExternalName(other.name)));
		}
		// A leaving player's scores are reset in each active coin mode, even when no message is
		// shown.
		if(Game_Gather.active)
		{
			Game_Gather.resetPlayerScore(other.ID);
		}

		if(Game_Scavenge.active)
		{
			Game_Scavenge.resetPlayerScore(other.ID);
		}
	}

	/// <summary>
	/// Only buffers the launch. The next write sends it once and clears the flag.
	/// </summary>
	public void localWeaponSpawned(int inType, Vector3 inPosition, Quaternion inRotation, float inTimeout, int weaponsTargetID, int weaponsOwnerID, int weaponsOwnID)
	{
		pendingOutgoingWeaponPacket = true;
		pendingOutgoingWeaponPosition = inPosition;
		pendingOutgoingWeaponRotation = inRotation;
		pendingOutgoingWeaponTimeout = inTimeout;
		pendingOutgoingWeaponTargetID = weaponsTargetID;
		pendingOutgoingWeaponOwnerID = weaponsOwnerID;
		pendingOutgoingWeaponCObjectID = weaponsOwnID;
	}
	
	/// <summary>
	/// Buffer filled by localWeaponSpawned and emptied by the next write. The weapon type is not
	/// stored here.
	/// </summary>
	private bool pendingOutgoingWeaponPacket = false;
	private float pendingOutgoingWeaponTimeout = 0;
	private int pendingOutgoingWeaponTargetID = 0;
	private int pendingOutgoingWeaponOwnerID = 0;
	private int pendingOutgoingWeaponCObjectID = 0;
	private Vector3 pendingOutgoingWeaponPosition = Vector3.zero;
	private Quaternion pendingOutgoingWeaponRotation = Quaternion.identity;

	/// <summary>
	/// Flag and view ID set by localWeaponPayload and sent once by the next write.
	/// </summary>
	private bool pendingOutgoingWeaponPayload = false;
	private int pendingOutgoingWeaponPayloadID = 0;
	public void localWeaponPayload(int viewID)
	{
		pendingOutgoingWeaponPayload = true;
		pendingOutgoingWeaponPayloadID = viewID;
	}

	public void handleServerWeaponPayload(int inWeaponID)
	{
	}
		
	/// <summary>
	/// Looks up the target car by view ID, arms it with the weapon for the given type and fires it,
	/// passing the owner's car when one is found. Types 0, 1, 2 and 4 are mapped, and any other
	/// value only logs.
	/// </summary>
	public void handleServerWeaponSpawned(int inType, Vector3 inPosition, Quaternion inRotation, float inTimeout, int weaponsTargetID, int weaponsOwnerID, int weaponsOwnID)
	{
		PhotonView targetView = PhotonView.Find(weaponsTargetID);
		if(targetView != null)
		{
			Motorcycle_Controller moto = (Motorcycle_Controller)targetView.GetComponent(typeof(Motorcycle_Controller));
			if(moto != null)
			{
				
				switch(inType)
				{
					default:
					{
						Debug.Log("Server spawned weapon null");
						break;
					}
					case 0: //missile
					{
						moto.setWeapon(Motorcycle_Controller.WeaponType.weapon_missile,true);
						break;
					}
					case 1: //cannon
					{
						moto.setWeapon(Motorcycle_Controller.WeaponType.weapon_cannon,true);
						break;
					}
					case 2: //stopsign
					{
						moto.setWeapon(Motorcycle_Controller.WeaponType.weapon_stopsign,true);
						break;
					}
					case 4: //oilslick
					{
						moto.setWeapon(Motorcycle_Controller.WeaponType.weapon_oilslick,true);
						break;
					}
				}
				
				// The launch happens only when the target holds a weapon after the switch.
				if(moto.currentWeapon != Motorcycle_Controller.WeaponType.weapon_none)
				{
					PhotonView ownerView = PhotonView.Find(weaponsOwnerID);
					Motorcycle_Controller ownerMoto = null;
					if(ownerView != null)
					{
						ownerMoto = (Motorcycle_Controller)ownerView.GetComponent(typeof(Motorcycle_Controller));
					}
					// A nonzero ID with no owner car only logs. The launch still goes ahead with a
					// null owner.
					if(weaponsTargetID != 0 && ownerMoto == null)
					{
						Debug.Log("Couldn't find target motorcycle controller");
					}
					
					moto.launchCurrentWeapon(false,true,ownerMoto,weaponsOwnID);
				}
			}
			else
			{
				Debug.Log("Attempt to spawn a weapon of type " + inType + " but no motorcycle_controller. Possibly already deleted");
			}
		}
		else
		{
			Debug.Log("Attempt to spawn a weapon of type " + inType + " for nonexistent owner ID or target ID");
		}
	}
	
	/// <summary>
	/// Photon calls this for both directions. The write branch and the read branch form one format,
	/// and every value is read in the order it was written. A field added, removed or made
	/// conditional on one side must change on the other side too, or every later read casts the
	/// wrong value.
	/// </summary>
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		// Read once so the written and read fields of this call follow one decision. The score
		// fields exist only while a mode is active, so sender and receiver must agree on which
		// modes are active.
		bool game_gatherActive = Game_Gather.active;
		bool game_scavengeActive = Game_Scavenge.active;
		
		if (stream.isWriting) {
			
			// Physics state and the sender's ping always lead the packet, whether or not a
			// controller exists.
			stream.SendNext(rigidbody.position);
			stream.SendNext(rigidbody.rotation);
			stream.SendNext(rigidbody.velocity);
			stream.SendNext(rigidbody.angularVelocity);
			
			stream.SendNext(PhotonNetwork.GetPing());
			
			if(motorcycleController != null)
			{
				byte skidding = boolToByte(motorcycleController.suspensionFL.isSkidding());
				byte brakeLights = boolToByte(motorcycleController.areBrakeLightsOn());
				byte engineOn = boolToByte(motorcycleController.source_engine.isPlaying);
				byte skidSound = boolToByte(motorcycleController.source_skid.isPlaying);
				byte mudSound = boolToByte(motorcycleController.source_skid_mud.isPlaying);
				byte waterSound = boolToByte(motorcycleController.source_skid_water.isPlaying);
				byte sirenOn = boolToByte(motorcycleController.siren_enabled);
				// Seven flags share one byte, one bit each, from bit 0 for skidding up to bit 6
				// for the siren. For example, skidding with the engine on gives 1 | 4 = 5.
				byte bools = (byte)(skidding | brakeLights<<1 | engineOn<<2 | skidSound<<3 | mudSound<<4 | waterSound<<5 | sirenOn<<6);
				
				byte windVolume = floatToByte(motorcycleController.source_wind.volume);
				byte enginePitch = floatToByte(motorcycleController.source_engine.pitch);
				
				byte skidVolume = floatToByte(motorcycleController.source_skid.volume);
				byte mudVolume = floatToByte(motorcycleController.source_skid_mud.volume);
				byte waterVolume = floatToByte(motorcycleController.source_skid_water.volume);
				
				// Three bytes share each int: the first byte in bits 0-7, then two more in bits
				// 8-15 and 16-23. For example, bools 5, wind 255 and pitch 127 give 0x7FFF05.
				int packet1 = bools | windVolume<<8 | enginePitch<<16 ;
				int packet2 = skidVolume | mudVolume<<8 | waterVolume<<16;
				stream.SendNext( packet1);
				stream.SendNext( packet2);
				
				// The height of each wheel's skid object. The four values go as one Vector3 plus
				// one float.
				float FLZ = motorcycleController.suspensionFL.skidz.transform.localPosition.y;
				float FRZ = motorcycleController.suspensionFR.skidz.transform.localPosition.y;
				float RLZ = motorcycleController.suspensionRL.skidz.transform.localPosition.y;
				float RRZ = motorcycleController.suspensionRR.skidz.transform.localPosition.y;
				
				stream.SendNext( new Vector3 (FLZ, FRZ, RLZ)   );
				stream.SendNext( RRZ   );
				
				
				float FLW = motorcycleController.suspensionFL.wheelMesh.transform.localPosition.y;
				float FRW = motorcycleController.suspensionFR.wheelMesh.transform.localPosition.y;
				float RLW = motorcycleController.suspensionRL.wheelMesh.transform.localPosition.y;
				float RRW = motorcycleController.suspensionRR.wheelMesh.transform.localPosition.y;
				
				stream.SendNext( new Vector3 (FLW, FRW, RLW)   );
				stream.SendNext( RRW   );
				
				// Only the front-left wheel's rotation and steer angle are sent. The receiver
				// applies the rotation to all four wheels and the steer angle to both front
				// wheels.
				stream.SendNext( motorcycleController.suspensionFL.getWheelRotation() );
				stream.SendNext(motorcycleController.suspensionFL.getSteerAngle());
				
				stream.SendNext(outgoingChatString);
				// Cleared after sending, so each chat message goes out in exactly one packet.
				outgoingChatString = string.Empty;
				
				
				// Only the master sends round number, time left and seed, and it does so on every
				// write so players who join later still receive them.
				if(game_gatherActive && PhotonNetwork.isMasterClient)
				{
					//first time to run with new players
					Game_Gather.doInit();
					
					stream.SendNext((byte)1);
					
					//server resends them in case other players join later
					stream.SendNext((byte)Game_Gather.currentGame);
					stream.SendNext(Game_Gather.timeLeft);
					stream.SendNext(Game_Gather.randomSeed);
				}
				else
				{
					stream.SendNext((byte)0);
				}
				
				if(game_scavengeActive && PhotonNetwork.isMasterClient)
				{
					//first time to run with new players
					Game_Scavenge.doInit();
					
					stream.SendNext((byte)1);
					
					//server resends them in case other players join later
					stream.SendNext((byte)Game_Scavenge.currentGame);
					stream.SendNext(Game_Scavenge.timeLeft);
					stream.SendNext(Game_Scavenge.randomSeed);
				}
				else
				{
					stream.SendNext((byte)0);
				}
				
				
				if(game_gatherActive)
				{
					stream.SendNext(Game_Gather.getPlayerScore(photonView.ownerId));
				}
				
				if(game_scavengeActive)
				{
					stream.SendNext(Game_Scavenge.getPlayerScore(photonView.ownerId));
				}
				
				// Coin IDs picked up since the last write. The count goes as a byte followed by
				// each ID, and then the list is emptied.
				if(motorcycleController.pendingCoinID.Count > 0)
				{
					byte coinCount = (byte) motorcycleController.pendingCoinID.Count;
					stream.SendNext(coinCount);
					
					for(int i=0; i<coinCount; i++)
					{
						stream.SendNext(motorcycleController.pendingCoinID[i]);
					}
					motorcycleController.pendingCoinID.Clear();
				}else
				{
					stream.SendNext((byte) 0);
				}
				
				// When this flag is set, the byte 1 is followed by the collected-coin array of
				// each active coin mode.
				if(mustUpdateSpawnList)
				{
					NetplayChat.sendChatMessage("[LOCAL]Synchronising with new players...");
					
					mustUpdateSpawnList = false;
					stream.SendNext((byte) 1);
					if(Game_Scavenge.active)
					{
						byte[] collList = Game_Scavenge.getCollectedCoinList();
						
						stream.SendNext(collList);
					}
					if(Game_Gather.active)
					{
						
						byte[] collList = Game_Gather.getCollectedCoinList();
						
						stream.SendNext(collList);
					}
				}
				else
				{
					stream.SendNext((byte) 0);
				}
				
				// Each pending weapon event is sent once and its flag cleared. A flag of 0 means
				// no fields follow.
				if(pendingOutgoingWeaponPacket)
				{
					pendingOutgoingWeaponPacket = false;
					stream.SendNext((byte)1);
					stream.SendNext(pendingOutgoingWeaponPosition);
					stream.SendNext(pendingOutgoingWeaponRotation);
					stream.SendNext(pendingOutgoingWeaponTimeout);
					stream.SendNext(pendingOutgoingWeaponTargetID);
					stream.SendNext(pendingOutgoingWeaponOwnerID);
					stream.SendNext(pendingOutgoingWeaponCObjectID);
				}
				else
				{
					stream.SendNext((byte)0);
				}
				if(pendingOutgoingWeaponPayload)
				{
					pendingOutgoingWeaponPayload = false;
					stream.SendNext((byte)1);
					stream.SendNext(pendingOutgoingWeaponPayloadID);
				}
				else
				{
					stream.SendNext((byte)0);
				}
				
				
				
				
			}
			else
			{
				// Without a controller, zero placeholders keep the same count, types and order as
				// the branch above, so receivers stay aligned.
				stream.SendNext(0);
				
				stream.SendNext(0);
				stream.SendNext(Vector3.zero);
				stream.SendNext((float)0);
				stream.SendNext(Vector3.zero);
				stream.SendNext((float)0);
				stream.SendNext(0.0f);
				stream.SendNext(0.0f);
				stream.SendNext(string.Empty);
				stream.SendNext((byte)0);
				stream.SendNext((byte)0);
				
				if(game_gatherActive)
				{
					stream.SendNext(0);
				}
				
				if(game_scavengeActive)
				{
					stream.SendNext(0);
				}
				
				stream.SendNext((byte)0);
				stream.SendNext((byte)0);
				stream.SendNext((byte)0);
				stream.SendNext((byte)0);
				
			}
			
		} else {
			// C# evaluates arguments left to right, so these five reads take position, rotation,
			// velocity, angular velocity and ping in the order they were written.
			updateRigidBodyValues((Vector3)stream.ReceiveNext(),(Quaternion)stream.ReceiveNext(),(Vector3)stream.ReceiveNext(),(Vector3)stream.ReceiveNext(),(int)stream.ReceiveNext());
			
			
			int packet1 = (int)stream.ReceiveNext();
			int packet2 = (int)stream.ReceiveNext();
			
			// Masks and shifts reverse the writer's layout. Each volume and the pitch come back as
			// byte/255.
			byte bools = (byte)(packet1 & 0xff);
			float wind_volume = intbyteToFloat( (packet1 & 0xff00) >> 8);
			float engine_pitch = intbyteToFloat( (packet1 & 0xff0000) >> 16);
			
			float skid_sound = intbyteToFloat( packet2 & 0xff);
			float skid_mud_sound = intbyteToFloat((packet2 & 0xff00) >> 8);
			float skid_water_sound = intbyteToFloat((packet2 & 0xff0000) >> 16);
			bool isSkidding = intbyteToBool(bools & 0x1);
			bool brakeLightsOn = intbyteToBool((bools & 0x2)>>1);
			bool enginePlaying =  intbyteToBool((bools & 0x4)>>2);
			bool skidSoundPlaying = intbyteToBool((bools & 0x8)>>3);
			bool mudSoundPlaying =  intbyteToBool((bools & 0x10)>>4);
			bool waterSoundPlaying =  intbyteToBool((bools & 0x20)>>5);
			bool siren_enabled =  intbyteToBool((bools & 0x40)>>6);
			
			// All values were read before this check, so the stream stays aligned even when no
			// controller exists.
			if(motorcycleController != null)
			{
				motorcycleController.updateBrakeLights(brakeLightsOn == true, !brakeLightsOn);
				
				motorcycleController.siren_enabled = siren_enabled;
				motorcycleController.updateSiren();
				
				motorcycleController.source_wind.volume = wind_volume;
				
				
				motorcycleController.source_skid.volume = skid_sound;
				motorcycleController.source_skid_mud.volume = skid_mud_sound;
				motorcycleController.source_skid_water.volume = skid_water_sound;
				
				motorcycleController.source_engine.pitch = engine_pitch;
				
				// Renderers and objects are changed only when they differ from the received flag.
				if(motorcycleController.suspensionFL.skidz.renderer.enabled != isSkidding)
					motorcycleController.suspensionFL.skidz.renderer.enabled = isSkidding;
				
				if(motorcycleController.suspensionFR.skidz.renderer.enabled != isSkidding)
					motorcycleController.suspensionFR.skidz.renderer.enabled = isSkidding;
				
				if(motorcycleController.suspensionRL.skidz.renderer.enabled != isSkidding)
					motorcycleController.suspensionRL.skidz.renderer.enabled = isSkidding;
				
				if(motorcycleController.suspensionRR.skidz.renderer.enabled != isSkidding)
					motorcycleController.suspensionRR.skidz.renderer.enabled = isSkidding;
				
				if(motorcycleController.suspensionFL.skidz.gameObject.activeSelf != isSkidding)
					motorcycleController.suspensionFL.skidz.gameObject.SetActive(isSkidding);
				
				if(motorcycleController.suspensionFR.skidz.gameObject.activeSelf != isSkidding)
					motorcycleController.suspensionFR.skidz.gameObject.SetActive(isSkidding);
				
				if(motorcycleController.suspensionRL.skidz.gameObject.activeSelf != isSkidding)
					motorcycleController.suspensionRL.skidz.gameObject.SetActive(isSkidding);
				
				if(motorcycleController.suspensionRR.skidz.gameObject.activeSelf != isSkidding)
					motorcycleController.suspensionRR.skidz.gameObject.SetActive(isSkidding);
				
				// Each sound is started or stopped only when its state changes, so a playing clip
				// is not restarted on every packet.
				if(motorcycleController.source_skid.isPlaying && !skidSoundPlaying)
					motorcycleController.source_skid.Stop();
				if(!motorcycleController.source_skid.isPlaying && skidSoundPlaying)
					motorcycleController.source_skid.Play();
				
				if(motorcycleController.source_skid_mud.isPlaying && !mudSoundPlaying)
					motorcycleController.source_skid_mud.Stop();
				if(!motorcycleController.source_skid_mud.isPlaying && mudSoundPlaying)
					motorcycleController.source_skid_mud.Play();
				
				if(motorcycleController.source_skid_water.isPlaying && !waterSoundPlaying)
					motorcycleController.source_skid_water.Stop();
				if(!motorcycleController.source_skid_water.isPlaying && waterSoundPlaying)
					motorcycleController.source_skid_water.Play();
				
				if(motorcycleController.source_engine.isPlaying != enginePlaying)
				{
					if(enginePlaying)
					{
						motorcycleController.source_engine.Play();
					}
					else
					{
						motorcycleController.source_engine.Stop();
					}
				}
			}
				
				
			// These values are read even without a controller to keep the stream position, and are
			// applied only when one exists.
			Vector3 skidHeights = (Vector3)stream.ReceiveNext();
			float FLZ = skidHeights.x;
			float FRZ = skidHeights.y;
			float RLZ = skidHeights.z;
			
			float RRZ = (float)stream.ReceiveNext();
			
			
			Vector3 wheelHeights = (Vector3)stream.ReceiveNext();
			float FLW = wheelHeights.x;
			float FRW = wheelHeights.y;
			float RLW = wheelHeights.z;
			
			float RRW = (float)stream.ReceiveNext();
			
			float wheelRotation = (float)stream.ReceiveNext();
			float steering_angle = (float)stream.ReceiveNext();
			
			if(motorcycleController)
			{
				setY(motorcycleController.suspensionFL.skidz.transform, FLZ);
				setY(motorcycleController.suspensionFR.skidz.transform, FRZ);
				setY(motorcycleController.suspensionRL.skidz.transform, RLZ);
				setY(motorcycleController.suspensionRR.skidz.transform, RRZ);
				
				// Skid objects get a longer time value while skidding than when not.
				motorcycleController.suspensionFL.skidz.time = (isSkidding)?2: 0.84f;
				motorcycleController.suspensionFR.skidz.time = (isSkidding)?2: 0.84f;
				motorcycleController.suspensionRL.skidz.time = (isSkidding)?2: 0.84f;
				motorcycleController.suspensionRR.skidz.time = (isSkidding)?2: 0.84f;
				
				setY(motorcycleController.suspensionFL.wheelMesh.transform, FLW);
				setY(motorcycleController.suspensionFR.wheelMesh.transform, FRW);
				setY(motorcycleController.suspensionRL.wheelMesh.transform, RLW);
				setY(motorcycleController.suspensionRR.wheelMesh.transform, RRW);
				
				motorcycleController.suspensionFL.setWheelRotation(wheelRotation);
				motorcycleController.suspensionFR.setWheelRotation(wheelRotation);
				motorcycleController.suspensionRL.setWheelRotation(wheelRotation);
				motorcycleController.suspensionRR.setWheelRotation(wheelRotation);
				
				motorcycleController.suspensionFL.setSteerAngle(steering_angle);
				motorcycleController.suspensionFR.setSteerAngle(steering_angle);
				motorcycleController.suspensionFL.doSteering();
				motorcycleController.suspensionFR.doSteering();
			}
			
			// An empty string means no chat. A received message replaces any message not yet
			// shown.
			string incomingMessage = (string)stream.ReceiveNext();
			
			if(incomingMessage != string.Empty)
			{
				incomingChatString = incomingMessage;
			}
			
			// Round data arrives only from the master. Values are copied in and doInit is called,
			// and for Game_Gather doInit acts only on its first call of a round.
			byte havegame_gather = (byte)stream.ReceiveNext();
			
			if(havegame_gather != 0)
			{
				byte game_gatherCurrent = (byte)stream.ReceiveNext();
				float game_gatherCurrentTimeLeft = (float)stream.ReceiveNext();
				
				int game_gatherCurrentSeed = (int)stream.ReceiveNext();
				
				Game_Gather.currentGame = game_gatherCurrent;
				Game_Gather.timeLeft = game_gatherCurrentTimeLeft;
				Game_Gather.randomSeed = game_gatherCurrentSeed;
				
				Game_Gather.doInit();
			}
			
			byte havegame_scavenger = (byte)stream.ReceiveNext();
			
			if(havegame_scavenger != 0)
			{
				byte game_scavengerCurrent = (byte)stream.ReceiveNext();
				float game_scavengerCurrentTimeLeft = (float)stream.ReceiveNext();
				
				int game_scavengerCurrentSeed = (int)stream.ReceiveNext();
				
				Game_Scavenge.currentGame = game_scavengerCurrent;
				Game_Scavenge.timeLeft = game_scavengerCurrentTimeLeft;
				Game_Scavenge.randomSeed = game_scavengerCurrentSeed;
				
				Game_Scavenge.doInit();
			}
			
			// The sender's score for this car's owner, read only when the mode is active here. It
			// also serves as the total in the coin notices below.
			int ourGame_GatherScore = 0;
			if(game_gatherActive)
			{
				ourGame_GatherScore = (int)stream.ReceiveNext();
				Game_Gather.setPlayerScore(photonView.ownerId, ourGame_GatherScore);
			}
			int ourGame_ScavengeScore = 0;
			if(game_scavengeActive)
			{
				ourGame_ScavengeScore = (int)stream.ReceiveNext();
				Game_Scavenge.setPlayerScore(photonView.ownerId, ourGame_ScavengeScore);
			}
			
			// Each coin ID is credited to this car's owner and a notice is put in
			// incomingChatString for Update to show. With several coins, only the last notice
			// remains.
			byte coinCount = (byte)stream.ReceiveNext();
			if(coinCount != 0)
			{
				for(int i=0; i<coinCount; i++)
				{
					byte coinID = (byte)stream.ReceiveNext();
					
					if(game_scavengeActive)
					{
						int amount = Game_Scavenge.collectedCoin(coinID, photonView.ownerId);
						
						incomingChatString = "Collected " + TT.green("+" + amount + "!" ) + " Total: " + ourGame_ScavengeScore;
					}
					
					if(game_gatherActive)
					{
						int amount = Game_Gather.collectedCoin(coinID, photonView.ownerId);
						
						incomingChatString = "Collected " + TT.green("+" + amount + "!" ) + " Total: " + ourGame_GatherScore;
					}
				}
				
			}
			
			
			//below is spawn list recovery
			
			bool hasSpawnList = (((byte)stream.ReceiveNext()) > 0);
			
			// Each entry equal to 1 marks a coin as collected and is passed on with owner ID 0.
			// gotSpawnList records that the list arrived.
			if(hasSpawnList)
			{
				NetplayChat.sendChatMessage("[LOCAL]Synchronising with other players...");
				
				byte[] collList = (byte[])stream.ReceiveNext();
				
				Debug.Log("got list of collected coins of length..." +collList.Length);
				{
					for(int i=0; i<collList.Length; i++)
					{
						if(collList[i] == 1)
						{
							if(game_gatherActive)
							{
								Game_Gather.collectedCoin(i,0);
								Game_Gather.gotSpawnList = true;
							}
							
							if(game_scavengeActive)
							{
								Game_Scavenge.collectedCoin(i,0);
								Game_Scavenge.gotSpawnList = true;
							}
						}
						
					}
				}
			}
			
			// Weapon fields are read and discarded so the values after them stay aligned.
			bool incomingWeaponPacket = (((byte)stream.ReceiveNext()) > 0);
			if(incomingWeaponPacket)
			{
				Debug.Log("Recieving unhandled incomingWeaponPacket");
				// Position, rotation, timeout, target, owner and own id follow the flag.
				for(int i=0; i<6; i++)
					stream.ReceiveNext();
			}
			
			// A payload flag of 1 is followed by one view ID, which is read and dropped here.
			bool incomingWeaponPayload = (((byte)stream.ReceiveNext()) > 0);
			if(incomingWeaponPayload)
			{
				Debug.Log("Recieving unhandled incomingWeaponPayload");
				stream.ReceiveNext();
			}
		}
	}
	/// <summary>
	/// Sets only the local Y and keeps X and Z. A NaN height becomes 0, so the transform never
	/// receives NaN.
	/// </summary>
	void setY(Transform inTransform, float inY)
	{
		if(float.IsNaN(inY))
		{
			inY = 0;
		}
		inTransform.localPosition = new Vector3(inTransform.localPosition.x, inY, inTransform.localPosition.z);
	}

	/// <summary>
	/// Places the target at the source's position moved inY along the source's up axis. A NaN
	/// height becomes 0.
	/// </summary>
	void setY2(Transform targetObject, Transform sourceObject, float inY)
	{
		
		if(float.IsNaN(inY))
		{
			inY = 0;
		}
		targetObject.transform.position = sourceObject.transform.position + sourceObject.transform.up * inY;
	}

	
}
