/*
 * Loads the permanent system scene additively if it isn't present yet, then destroys its own
 * object.
 */
using UnityEngine;

public class PermanentSystemLoader : MonoBehaviour {
    public const string PermanentSystemSceneName = "Permanent System";

    void Awake() {
        if (Utility.PermanentSystem == null)
            Application.LoadLevelAdditive(PermanentSystemSceneName);
        Destroy(gameObject);
    }
}
