/*
 * An empty component with no members, so attaching it changes nothing.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class MuteMusicInDevelopment : MonoBehaviour
{
}
