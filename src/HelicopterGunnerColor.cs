/*
 * Tints the first child tk2dSprite with the controlling player's body color, and back to white
 * when control is cleared.
 */
using UnityEngine;

public class HelicopterGunnerColor : MonoBehaviour {
    
	private tk2dSprite rocketLauncher;

    private void Awake() {
        rocketLauncher = GetComponentInChildren<tk2dSprite>();
    }

	public void SetController(GameObject player) {
        rocketLauncher.color = player.GetComponent<Player>().Colors.Body.Value;
	}

	public void ClearController() {
        rocketLauncher.color = Color.white;
	}

}
