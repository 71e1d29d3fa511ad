/*
 * Plays the splash screen. After a 0.5 s pause, a 1.5 s tween driven by the curve moves the pulse
 * and reveals the second logo while a sound plays once. Then the main menu is loaded.
 */
using UnityEngine;
using System.Collections;

public class SplashScreen : MonoBehaviour
{
	public Transform logoA;
	public Transform logoB;
	public Transform pulse;
	public AnimationCurve curve;

	void Start()
	{
		StartCoroutine(Splash());
	}
	
	IEnumerator Splash()
	{
		yield return new WaitForSeconds(0.5f);
		
		float tweenTime  = 1.5f;
		float elapsedTime = 0.0f;
		bool revealingLogo = false;
		
		while (elapsedTime < tweenTime)
		{
			float t = curve.Evaluate(elapsedTime / tweenTime);
			if (t > 0.30f && t < 0.66f && !revealingLogo)
			{
				revealingLogo = true;
				audio.Play();
			}
			
			if (revealingLogo && t < 0.66f)
			{
				// The reveal maps the curve value t from 0.30–0.66 onto 0–1. For example, t = 0.48
				// gives tt = 0.5 and a cutoff of 0.5. When t is 0.66 or more, the cutoff is no
				// longer updated.
				float tt = (t - 0.30f) / 0.36f;
				logoB.renderer.material.SetFloat("_Cutoff", 1 - tt);
			}

			pulse.transform.position = Vector3.Lerp(new Vector3(-22.0f, 0, 0), new Vector3(1.0f, 0, 0), t);

			elapsedTime += Time.deltaTime;

			yield return 0;
		}
		
		Application.LoadLevel("MainMenu");
	}
}
