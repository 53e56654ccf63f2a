/*
 * Plays the configured UI sound through the SoundManager singleton when playSound is called.
 */
using UnityEngine;

public class PlayUISound : MonoBehaviour
{
	public SoundManager.UISounds sound;
	
	public void playSound()
    {
		SoundManager.instance.PlayUISound(sound);
	}
}
