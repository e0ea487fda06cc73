/*
 * Ends a match once a frag limit is reached and publishes the final frag table. Only the server,
 * or an offline game, checks the limit, in LateUpdate. In Versus mode any single player reaching
 * it ends the match, and in other modes either team's summed frags do. EndGame sends every active
 * player's frags against each of four player indices, either by RPC to all peers or directly when
 * offline. It then signals completion, which activates toActivate and sets ended. The static
 * accessors read the single instance set in Awake.
 */
using System;
using System.Linq;
using UnityEngine;

public class VersusGameEnder : MonoBehaviour
{
	public const int FRAG_LIMIT = 10;
	public GameObject toActivate;
	bool ended;

	static VersusGameEnder instance;
	int[][] definitiveFragCounts = new int[4][];
	/// <summary>
	/// This array is reused each frame and cleared before summing.
	/// </summary>
	int[] teamTotals = new int[2];

	/// <summary>
	/// Returns null before the match ends or for a player with no received row. Otherwise it sums
	/// the row, so {2, 0, 3, 1} gives 6.
	/// </summary>
	public static int? GetDefinitiveFragTotal(int playerIndex)
	{
		if (!instance.ended)
			return null;

		var counts = instance.definitiveFragCounts[playerIndex];
		if (counts == null)
			return null;

		int length = counts.Length;
		int totalFrags = 0;
		for (int i = 0; i < length; i++)
			totalFrags += counts[i];

		return totalFrags;
	}

	public static int GetDefinitiveFrags(int fraggerPlayerIndex, int fraggedPlayerIndex)
	{
		return instance.definitiveFragCounts[fraggerPlayerIndex][fraggedPlayerIndex];
	}

	public static bool GameEnded { get { return instance.ended; } }

	void Awake()
	{
		instance = this;
	}

	void LateUpdate()
	{
		if (!Network.isServer && !NetworkUtility.Offline)
			return;

		if (ended)
			return;

		var players = Player.ActivePlayers;
		int length = players.Count;

		if (LevelLoader.Mode == GameMode.Versus)
		{
			for (int i = 0; i < length; i++)
			{
				var player = players[i];
				if (player.GetComponent<PlayerScore>().Frags >= FRAG_LIMIT)
				{
					EndGame();
					break;
				}
			}
		}
		else
		{
			Array.Clear(teamTotals, 0, teamTotals.Length);

			for (int i = 0; i < length; i++)
			{
				var player = players[i];
				// TeamIndex must be 0 or 1 to index the two team slots.
				teamTotals[player.TeamIndex] += player.GetComponent<PlayerScore>().Frags;
			}

			for (int i = 0; i < 2; i++)
			{
				if (teamTotals[i] >= FRAG_LIMIT)
				{
					EndGame();
					break;
				}
			}
		}
	}
	
	void EndGame()
	{
		var networkView = GetComponent<NetworkView>();

		foreach (var player in Player.ActivePlayers)
		{
			var fragCounts = new int[4];

			var playerScore = player.GetComponent<PlayerScore>();

			for (int i = 0; i < 4; i++)
				fragCounts[i] = playerScore.FragsAgainst(i);

			if (NetworkUtility.Offline)
				ReceiveDefinitiveFragCounts(player.PlayerIndex, fragCounts);
			else
				networkView.RPC("ReceiveDefinitiveFragCounts", RPCMode.All, player.PlayerIndex, fragCounts);
		}

		if (NetworkUtility.Offline)
			AllDefinitiveFragCountsReceived();
		else
			networkView.RPC("AllDefinitiveFragCountsReceived", RPCMode.All);

		// Setting ended here stops further checks on the server, even though the RPC also sets it.
		ended = true;
	}

	[RPC]
	void ReceiveDefinitiveFragCounts(int playerIndex, int[] fragCounts, NetworkMessageInfo info)
	{
		// Data is accepted only when it comes from the server and has exactly four entries.
		if (!NetworkUtility.IsFromServer(info))
			return;

		if (fragCounts.Length != 4)
			return;

		ReceiveDefinitiveFragCounts(playerIndex, fragCounts);
	}

	void ReceiveDefinitiveFragCounts(int playerIndex, int[] fragCounts)
	{
		definitiveFragCounts[playerIndex] = fragCounts;
	}

	[RPC]
	void AllDefinitiveFragCountsReceived(NetworkMessageInfo info)
	{
		if (!NetworkUtility.IsFromServer(info))
			return;

		AllDefinitiveFragCountsReceived();
	}

	void AllDefinitiveFragCountsReceived()
	{
		toActivate.SetActive(true);

		ended = true;
	}
}
