/*
 * Restarts the assigned Animation from its beginning on each PlayAnimation call.
 */
using UnityEngine;

public class AnimationPlayer : MonoBehaviour {

	public Animation Animation;

	public void PlayAnimation()
	{
		Animation.Stop();
		Animation.Rewind();
		Animation.Play();
	}
}
