/*
 * Plays a 0.3 second squash-and-stretch on an object that has two side parts. Each side swells to
 * 1.75 times its scale, dips to 0.75 and returns, while the whole object shrinks to 0.75,
 * overshoots to 1.25 and settles at 1. Animate is a coroutine that the caller must start, and it
 * advances by real time, so it also runs while the game is paused.
 */
using UnityEngine;
using System.Collections;

public class TwoSidesComponent : MonoBehaviour
{

	public Transform leftSide;
	public Transform rightSide;

	float elapsedTime;
	float animationTime = 0.3f;

	/// <summary>
	/// Scales are captured at the start so the keys are relative to each side's current size.
	/// leftSide and rightSide must be assigned, or the first line throws.
	/// </summary>
	public IEnumerator Animate()
	{
		Vector3 initPositionLeft = leftSide.position;
		Vector3 initPositionRight = rightSide.position;

		Vector3 leftScale = leftSide.localScale;
		Vector3 rightScale = rightSide.localScale;


		float lastTimeStamp = Time.realtimeSinceStartup;
		elapsedTime = 0;
		
			while (elapsedTime < animationTime)
			{
			float t = elapsedTime/animationTime;

			leftSide.localScale = FreeTweening.Interpolate(new Vector3[] { leftScale, 
				                                                           leftScale * 1.75f,
				                                                           leftScale * 1.5f,
				                                                           leftScale * 0.75f,
			                                                               leftScale * 0.75f,
				                                                           leftScale}, t);


			rightSide.localScale = FreeTweening.Interpolate(new Vector3[] { rightScale, 
				                                                            rightScale * 1.75f,
				                                                            rightScale * 1.5f,
				                                                            rightScale * 0.75f,
			                                                                rightScale * 0.75f,
				                                                            rightScale}, t);

			// The parent's keys are built from Vector3.one rather than from its current scale, so
			// the object finishes close to unit scale whatever scale it had before.
			transform.localScale = FreeTweening.Interpolate(new Vector3[] { Vector3.one , 
				                                                            Vector3.one * 0.75f,
				                                                            Vector3.one * 0.9f,
				                                                            Vector3.one * 1.25f,
				                                                            Vector3.one }, t);
		
			yield return 0;

			// Time is added after the yield, so the first frame is drawn at t = 0 and each step
			// covers the frame that just passed.
			elapsedTime += Time.realtimeSinceStartup - lastTimeStamp;
			lastTimeStamp = Time.realtimeSinceStartup;
		}
	
	}
}
