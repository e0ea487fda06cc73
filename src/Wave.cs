/*
 * Moves a sprite in a repeating horizontal drift with a vertical sine bob, relative to its
 * starting local position.
 */
using UnityEngine;

public class Wave : MonoBehaviour
{
	public Vector2 velocity = new Vector2(-1, 0.16f);
	public float oscillationAmplitude = 0.7f;
	
	Vector2 startPosition;
	Vector2 loop;
	float time;
	
	void Start()
	{
		startPosition = transform.localPosition;
		// The untrimmed sprite size sets the loop distance.
		loop = GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size;
	}
	
	void Update()
	{
		time += Time.deltaTime;

		var t = transform;
		// For example, with velocity.x = -1, a loop width of 4 and a time of 5, -5 % 4 gives an
		// offset of -1. A velocity.y of 0.16 gives one bob cycle every 6.25 seconds.
		t.localPosition = Utility.NewVector3(startPosition + new Vector2((velocity.x * time) % loop.x, Mathf.Sin(time * velocity.y * Mathf.PI * 2) * oscillationAmplitude % loop.y), t.localPosition.z);
	}
}
