using System.Linq;
using UnityEngine;

/// <summary>
/// Opens the in-game menu when a player's menu input activates it and closes it when one dismisses
/// it. Offline the menu's Pause component holds the game still while it is open; a networked game
/// keeps running.
/// </summary>
public class InGameMenuHandler : MonoBehaviour {
    public GameObject menu;

    static InGameMenuHandler instance;

    public static void CloseAllMenusImmediately() {
        if (instance != null)
            instance.menu.SetActive(false);
    }

    void Awake() {
        instance = this;
    }

    // LateUpdate, so the menu inputs have all read this frame's input; a key that both activates and
    // dismisses opens a closed menu and closes an open one.
    void LateUpdate() {
        var inputs = MenuInput.All;
        if (menu.activeSelf) {
            if (inputs.Any(input => input.Dismiss))
                menu.SetActive(false);
        } else if (inputs.Any(input => input.Activate)) {
            menu.GetComponent<Pause>().enabled = NetworkUtility.Offline;
            menu.SetActive(true);
        }
    }
}
