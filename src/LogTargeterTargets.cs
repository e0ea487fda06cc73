/*
 * Each frame, logs the names of the objects that the Targeter on the same object currently lists
 * as targets.
 */
using System.Linq;
using NeverDontPlay.TinyTargeter;
using UnityEngine;

public class LogTargeterTargets : MonoBehaviour
{
	Targeter targeter;
	
	void Start()
	{
		// The Targeter is fetched once at Start, so it must already be on this object.
		targeter = GetComponent<Targeter>();
	}
	
	void Update()
	{
		Debug.Log(Time.frameCount + " Targets: " + string.Join(", ", targeter.Targets.Select(i => i.targetable.gameObject.name).ToArray()));
	}
}
