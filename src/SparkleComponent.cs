/*
 * Makes an object and its direct children flicker either in or out. Sparkle records the direction
 * and sets a renew flag. One DoSparkle coroutine loops while renew is set, so a call made during a
 * flicker restarts it with the latest direction instead of starting a second coroutine. All timing
 * uses real time, which the time scale does not affect.
 */
using System;
using System.Collections;
using UnityEngine;

public class SparkleComponent : MonoBehaviour
{
	bool sparkling;
	float elapsedTime;
	Mesh mesh;
	Color[] colors;
	bool inOut;
	bool renew;
	SpriteRenderer spriteRenderer;

	void Awake()
	{
		SetAlpha(0);

		foreach (Transform t in transform)
		{
			SetAlpha(0,t);
		}
	}
	public void Sparkle(bool on)
	{
		inOut = on;
		renew = true;

		if (sparkling)
		{
			elapsedTime = 0;

		}
		else
		{
			if (mesh == null)
			{
				MeshFilter meshFilter = (GetComponent("MeshFilter")) as MeshFilter;
				mesh = (meshFilter != null) ? meshFilter.mesh : null;
				if (mesh != null) colors = new Color[mesh.vertices.Length];
			}
		
			sparkling = true;
			StartCoroutine(DoSparkle(0.25f));
			
		}
	}


	/// <summary>
	/// Without t the component's own transform is used. A sprite renderer on t takes priority, then
	/// the mesh cached by Sparkle, then t's material colour.
	/// </summary>
	public void SetAlpha(float alpha, Transform t = null)
	{

		if (t == null)
		{
			t = transform;
		}

		spriteRenderer = t.GetComponent<SpriteRenderer>();

		if (spriteRenderer)
		{
			spriteRenderer.color = new Color(1, 1, 1, alpha);
		}
		else if (mesh != null)
		{
			for (int i = 0; i < mesh.vertices.Length; i++)
			{
				colors[i] = new Color(1, 1, 1, alpha);
			}
			mesh.colors = colors;
		}
		else
		{
			t.renderer.material.SetColor("_Color", new Color(t.renderer.material.color.r, t.renderer.material.color.g, t.renderer.material.color.b, alpha));		
		}
	}

	/// <summary>
	/// Adds up unscaled time between frames, so the wait still ends when the time scale is zero.
	/// </summary>
	IEnumerator WaitForRealSeconds(float s)
	{
	    float eTime = 0.0f;
		float lastTimeStamp = Time.realtimeSinceStartup;

	    while(eTime < s)
	    {
	        eTime += Time.realtimeSinceStartup - lastTimeStamp;
	        lastTimeStamp = Time.realtimeSinceStartup;
	        yield return 0;
	    }
	}

	IEnumerator DoSparkle(float animationTime)
	{

		while (renew)
		{
			renew = false;
			elapsedTime = 0;

			float[] values;

			if (inOut)
			{
				// The in curve flickers between 0.25 and 0.5 and ends fully visible. The out curve
				// starts visible and ends at 0.
				values = new float[] { 0.25f, 0.5f, 0.25f, 0.5f, 0.25f,0.5f,1};
			}
			else
			{
				values = new float[] { 1, 0.5f, 0.25f, 0.5f, 0.25f,0.5f,0 };
			}

			// A random delay of up to a quarter second staggers sparkles that start in the same
			// frame.
			yield return StartCoroutine(WaitForRealSeconds(UnityEngine.Random.Range(0,0.25f)));

			float lastTimeStamp = Time.realtimeSinceStartup;
			while (elapsedTime < animationTime)
			{
				float alpha = FreeTweening.Interpolate(values,elapsedTime/animationTime);
				SetAlpha(alpha);
				foreach (Transform t in transform)
				{
					SetAlpha(alpha,t);
				}
				// A new Sparkle call ends this pass. The outer loop then rebuilds the curve for
				// the new direction.
				if (renew) break;
				elapsedTime += Time.realtimeSinceStartup - lastTimeStamp;
				lastTimeStamp = Time.realtimeSinceStartup;
				yield return 0;
			}
			// The last key of the curve is applied so the object ends exactly visible or hidden,
			// even if the pass was cut short.
			SetAlpha(values[values.Length-1]);
			foreach (Transform t in transform)
			{
				SetAlpha(values[values.Length-1],t);
			}
		}
		sparkling = false;
	}

}
