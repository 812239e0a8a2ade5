/*
 * Coin object carrying a network ID and a value, default 1.
 */
using UnityEngine;

public class CNetworkCoin : CObject {
	
	public int networkID;
	public int networkValue = 1;
	
}
