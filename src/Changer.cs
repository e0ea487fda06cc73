/*
 * Base for trigger points along x that change a setting as players move right. Subclasses name
 * themselves as T, so each gets its own static instance list and frame guards. Each frame only the
 * first instance to Update does the work: it marks which instances are passed, then applies the
 * rightmost passed one or else the default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Changer<T> : MonoBehaviour
{
	const float hysteresisMargin = 10f;
	bool passed;

	static int setupFrame = -1, updatedFrame = -1;
	static List<Changer<T>> instances = new List<Changer<T>>();

	public static void DisableAll()
	{
		// Runs backwards because disabling removes the instance from the list.
		for(int i = (instances.Count - 1); i >= 0; i--)
		{
			instances[i].enabled = false;
		}
	}

	void Start()
	{
		if(setupFrame == Time.frameCount)
		{
			return;
		}

		setupFrame = Time.frameCount;

		StartOnce();
	}

	protected virtual void StartOnce()
	{
	}

	void OnEnable()
	{
		instances.Add(this);

		// Sorted by x at enable time, so the last passed instance in the loop is the rightmost.
		instances.Sort((i1, i2) =>
		{
			var pos1 = i1.transform.position;
			var pos2 = i2.transform.position;
			return pos1.x.CompareTo(pos2.x);
		});
	}

	void OnDisable()
	{
		instances.Remove(this);
	}

	void Update()
	{
		int newUpdatedFrame = Time.frameCount;
		if(updatedFrame == newUpdatedFrame)
		{
			return;
		}

		updatedFrame = newUpdatedFrame;

		Changer<T> passedChanger = null;

		var players = Player.ActivePlayers;
		int playerCount = players.Count;

		for(int i = 0, count = instances.Count; i < count; i++)
		{
			var changerLowestPassed = false;
			var changerHighestApproaching = true;

			var changer = instances[i];
			float changerX = changer.transform.position.x;
			float passedX = changerX - hysteresisMargin;

			for(int j = 0; j < playerCount; j++)
			{
				var player = players[j];
				var slot = player.Controlling;
				if(slot == null)
				{
					continue;
				}

				float playerX = slot.transform.position.x;

				if(playerX > changerX)
				{
					changerLowestPassed = true;
				}
				if(playerX > passedX)
				{
					changerHighestApproaching = false;
				}
			}

			// Passed once a controlling player is right of the changer, and kept until every
			// player is 10 or more units left of it. At x 100, a player at 95 keeps it passed and
			// a player at 89 clears it.
			if(changerLowestPassed || (changer.passed && !changerHighestApproaching))
			{
				passedChanger = changer;
				changer.passed = true;
			}
			else
			{
				changer.passed = false;
			}
		}

		if(passedChanger != null)
		{
			passedChanger.Apply();
		}
		else
		{
			ApplyDefault();
		}
	}

	protected virtual void Apply()
	{
	}

	protected virtual void ApplyDefault()
	{
	}
}
