/*
 * Quits the application on press when running on Android TV; elsewhere the button is hidden.
 */
using UnityEngine;

public class ExitButton : MonoBehaviour
{
	private void Start()
	{
        var shouldShow = Utility.IsAndroidTV;

        if (shouldShow)
        {
            GetComponent<Button>().Pressed += () => Application.Quit();
        }
        else
        {
            gameObject.SetActive(false);
        }
	}
}
