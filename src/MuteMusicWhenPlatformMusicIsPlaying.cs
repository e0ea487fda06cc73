/*
 * Each frame, compares MasterAudio's playlist mute flag with a computed value and writes only
 * differences.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class MuteMusicWhenPlatformMusicIsPlaying : MonoBehaviour
{
    void Update()
    {
        bool shouldMute = MasterAudio.PlaylistsMuted;

        if (MasterAudio.PlaylistsMuted != shouldMute)
        {
            MasterAudio.PlaylistsMuted = shouldMute;
        }
    }
}
