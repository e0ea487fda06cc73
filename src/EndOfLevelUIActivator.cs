using System.Collections;
using UnityEngine;

/// <summary>
/// Activates the End Of Level UI at the end of a level.
/// </summary>
public class EndOfLevelUIActivator : MonoBehaviour
{
    private static GameObject ui;

    public static GameObject EndOfLevelUI
    {
        get
        {
            // Cached across instances; Unity's null check makes it look up the UI again after the
            // object is destroyed.
            if (ui == null)
                ui = Utility.InGameUI.Find("End of Level").gameObject;
            return ui;
        }
    }
    
    private IEnumerator Start()
    {
        yield return new WaitForSeconds(1);

        // Waits at least one second, and then until the level timer has recorded a finishing time.
        while (!LevelTimer.LevelTime.HasValue)
            yield return null;

        InGameMenuHandler.CloseAllMenusImmediately();
        EndOfLevelUI.SetActive(true);
    }

    private void OnDestroy()
    {
        // Hides the UI when this object goes away.
        EndOfLevelUI.SetActive(false);
    }
}
