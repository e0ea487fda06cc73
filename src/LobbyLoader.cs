/*
 * If the scene at index 0 is loaded, this waits 30 frames and loads scene 1, then destroys its own
 * object.
 */
using UnityEngine;
using System.Collections;

public class LobbyLoader : MonoBehaviour
{
	private IEnumerator Start()
	{
        if(Application.loadedLevel == 0)
        {
            for(int i = 0; i < 30; ++i)
			    yield return null;

            Application.LoadLevel(1);
		}

		Destroy(gameObject);
	}
}
