/*
 * Reactivates this object and clears its hide flags once its Explodable reports that the explosion
 * has finished.
 */
using UnityEngine;

public class ReenableOnExplosionFinished : MonoBehaviour
{
	void Start()
	{
		GetComponent<Explodable>().ExplosionFinished += Finished;
	}
	
	void Finished()
	{
		var go = gameObject;
		go.SetActive(true);
		go.hideFlags = HideFlags.None;
	}
}
