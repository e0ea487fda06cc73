/*
 * Counts FixedUpdate calls between rendered frames and shows, and logs, the count whenever it is
 * anything other than exactly one.
 */
using UnityEngine;

public class FixedUpdateJitterDisplay : MonoBehaviour
{
	static Rect screenCoords = new Rect(0, 48, 100, 32);

	public GUIStyle guiStyle;

	int fixedUpdatesSinceLastUpdate;
	string labelText;

	void FixedUpdate()
	{
		fixedUpdatesSinceLastUpdate++;
	}

	void Update()
	{
		if (fixedUpdatesSinceLastUpdate == 1)
		{
			// Exactly one physics step per frame clears the label.
			labelText = string.Empty;
		}
		else
		{
			// This covers zero steps as well as two or more.
			labelText = fixedUpdatesSinceLastUpdate + " FixedUpdates before frame " + Time.frameCount;
			Debug.Log(labelText);
		}

		fixedUpdatesSinceLastUpdate = 0;
	}

	void OnGUI()
	{
		GUI.Label(screenCoords, labelText, guiStyle);
	}
}
