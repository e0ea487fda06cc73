using UnityEngine;

/// <summary>
/// A vehicle seat's occupant model: shown while this component is enabled (while the seat is taken),
/// hidden otherwise, and coloured like the player who takes the seat.
/// </summary>
public class VehicleOccupant : MonoBehaviour
{
	public Transform occupant;

	public Transform Occupant { get { return occupant; } }

	void Awake()
	{
		occupant.gameObject.SetActive(enabled);
	}

	void OnEnable()
	{
		occupant.gameObject.SetActive(true);
	}

	void OnDisable()
	{
		occupant.gameObject.SetActive(false);
	}

	public void SetController(GameObject player)
	{
		var characterColor = occupant.GetComponent<CharacterColor>();
		if(characterColor != null)
		{
			characterColor.SetColors(player.GetComponent<Player>().Colors);
		}
	}
}
