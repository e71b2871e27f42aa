// Stand-in for the SoundManager asset: nothing is heard; the names of the clips played are kept
// for the player's screen.
using System.Collections.Generic;
using UnityEngine;

public class SoundManager
{
	public static readonly List<string> Played = new List<string>();

	public static AudioClip Load(string name)
	{
		return new AudioClip { name = name };
	}

	public static void PlaySFX(AudioClip clip)
	{
		Played.Add(clip.name);
	}
}
