/*
 * Holds the three swat clips that SwatPaw picks from at random.
 */
using UnityEngine;

[System.Serializable]
public class soundClips
{
	public AudioClip swatAudio1;
	public AudioClip swatAudio2;
	public AudioClip swatAudio3;
}
