/*
 * When the level has loaded everywhere, sends an RPC to every peer, and each peer logs who sent
 * it.
 */
using UnityEngine;

public class TestRPC : MonoBehaviour
{
	void OnLoadedLevelEverywhere()
	{
		GetComponent<NetworkView>().RPC("Test", RPCMode.All);
	}

	[RPC]
	void Test(NetworkMessageInfo info)
	{
		Debug.Log("RPC from " + info.sender);
	}
}
