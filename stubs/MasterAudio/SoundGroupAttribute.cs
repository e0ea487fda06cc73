// Stand-in for Master Audio's SoundGroupAttribute: marks a string field as naming a sound group (an inspector hint).
using System;

namespace DarkTonic.MasterAudio
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SoundGroupAttribute : Attribute
	{
	}
}
