using System.Collections;
using UnityEngine;

/// <summary>
/// Runs a coroutine on a hidden child object and advances it only while the parent component is
/// enabled.
/// </summary>
public class PausableCoroutineRunner : MonoBehaviour {
    MonoBehaviour parent;
    IEnumerator coroutine;
    public static void StartPausableCoroutine(MonoBehaviour parent, IEnumerator coroutine) {
        var go = new GameObject("Pausable Coroutine Runner");
        // Hidden and never saved with the scene.
        go.hideFlags = HideFlags.HideAndDontSave;
        var pc = go.AddComponent<PausableCoroutineRunner>();
        pc.parent = parent;
        pc.coroutine = coroutine;
        go.transform.parent = parent.transform;
        // OnEnable has already run during AddComponent, when coroutine was still null, so it is
        // called again once the coroutine is set; the runner waits while the parent is disabled.
        if (parent.gameObject.activeInHierarchy)
            pc.OnEnable();
    }

    IEnumerator Runner() {
        if (coroutine == null)
            yield break;
        while (true) {
            // Stops for good once the parent is destroyed.
            if (parent == null)
                yield break;
            if (!parent.enabled) {
                yield return null;
            } else if (coroutine.MoveNext()) {
                yield return coroutine.Current;
            } else {
                break;
            }
        }
        coroutine = null;
        Destroy(gameObject);
    }

    void OnEnable() {
        if (coroutine == null)
            return;
        StartCoroutine(Runner());
    }

    void OnDisable() {
        // Disabling drops the runner, but the enumerator is kept, so re-enabling resumes it where
        // it stopped.
        StopAllCoroutines();
    }
}
