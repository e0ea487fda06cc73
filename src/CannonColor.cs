using UnityEngine;

/// <summary>
/// Tints the cannon barrel with the colour of the player controlling it.
/// </summary>
public class CannonColor : MonoBehaviour
{
	tk2dSprite barrel;

	void Awake()
	{
		barrel = Utility.FindIncludingInChildren(transform, "Barrel").GetComponent<tk2dSprite>();
	}

	public void SetController(GameObject player)
	{
		// Set cannon color to player's body color.
		barrel.color = player.GetComponent<Player>().Colors.Body.Value;
	}

	public void ClearController()
	{
		// Set cannon color back to white/default.
		barrel.color = Color.white;
	}
}
