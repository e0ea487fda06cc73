/*
 * Each time the component is enabled, a coroutine runs. On the first run it waits two frames, then
 * builds one persistent "Lobby Inputs" object under Utility.PermanentSystem with one LobbyInput
 * per child Processor, waits one more frame and sets the static Ready flag. Later enables only
 * reactivate the inputs, and disabling deactivates them.
 */
using System.Collections;
using UnityEngine;

public class LobbyInputManager : MonoBehaviour
{
    public static bool Ready { get; private set; }
	private void OnEnable()
		=> StartCoroutine(Run());
    private IEnumerator Run()
    {       
        // The lobby inputs are DontDestroyOnLoad, so they are created once and only re-enabled afterwards.
        if(Ready)
        {
            SetLobbyInputsActive(true);
            yield break;
        }

		yield return null;
		yield return null;

		// This guard stops a second holder object from being built if one already exists, even
		// while Ready is still false.
		if (Utility.PermanentSystem.Find("Lobby Inputs") == null)
        {
            var inputs = new GameObject("Lobby Inputs");
            inputs.transform.parent = Utility.PermanentSystem;

            DontDestroyOnLoad(inputs);

            foreach (var processor in Utility.PermanentSystem.GetComponentsInChildren<LobbyInput.Processor>())
            {
                var input = inputs.AddComponent<LobbyInput>();

                input.AddProcessor(processor);
                input.SetUsed(true);
            }
        }

        yield return null;
        Ready = true;
    }
    private void SetLobbyInputsActive(bool active)
    {
        var inputs = LobbyInput.All;
        if (inputs.Count == 0)
            return;

        // Every input built above sits on the one holder object, so toggling the first input's
        // GameObject switches them all.
        inputs[0].gameObject.SetActive(active);
    }
	private void OnDisable()
        => SetLobbyInputsActive(false);
}
