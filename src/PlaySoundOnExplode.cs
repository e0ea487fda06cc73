/*
 * Plays the chosen sound group at this transform each time the sibling Explodable raises Exploded.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class PlaySoundOnExplode : MonoBehaviour {
    [SoundGroup]
    public string sound;

    void Awake() {
        var explodable = GetComponent<Explodable>();
        explodable.Exploded += () => {
            MasterAudio.PlaySound3DAtTransformAndForget(sound, transform);
        };
    }
}
