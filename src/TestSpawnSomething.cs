/*
 * Spawns the prefab through NetworkPool at this object's pose when the level has loaded
 * everywhere, and again each time T is pressed.
 */
using UnityEngine;

[RequireComponent(typeof(RemoveOwnerAndServerOnlyParts))]
public class TestSpawnSomething : MonoBehaviour, ServerOnly
{
	public GameObject prefab;

	void OnLoadedLevelEverywhere()
	{
		var t = transform;
		NetworkPool.Spawn(prefab, t.position, t.rotation);
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.T))
			OnLoadedLevelEverywhere();
	}
}
