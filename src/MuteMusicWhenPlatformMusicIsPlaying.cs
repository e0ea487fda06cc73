using DarkTonic.MasterAudio;
using UnityEngine;

public class MuteMusicWhenPlatformMusicIsPlaying : MonoBehaviour
{
    void Update()
    {
        bool shouldPlay = MasterAudio.PlaylistsMuted;

        if (MasterAudio.PlaylistsMuted != shouldPlay)
        {
            MasterAudio.PlaylistsMuted = shouldPlay;
        }
    }
}
