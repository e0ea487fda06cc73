using UnityEngine;

public class ExitButton : MonoBehaviour
{
	private void Start()
	{
        var shouldShow = true;
        // The button is shown only on Android TV; elsewhere it is hidden.
        shouldShow = Utility.IsAndroidTV;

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
