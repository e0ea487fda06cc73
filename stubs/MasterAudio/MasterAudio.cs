// Stand-in for Master Audio's main object: plays nothing; keeps the music mute flag and records each sound group
// played, in order, for the host to read.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class MasterAudio : MonoBehaviour
	{
		public static readonly List<string> PlayedSoundGroups = new List<string>();

		public static bool PlaylistsMuted { get; set; }

		public static bool PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans)
		{
			PlayedSoundGroups.Add(sType);
			return true;
		}
	}
}
