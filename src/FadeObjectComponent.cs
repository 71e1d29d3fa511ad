/*
 * Fades an object's alpha from a start value to an end value over a duration measured in real
 * time, so a slowed or zero time scale does not stall the fade. Fade stores the parameters and
 * starts a single DoFade coroutine. Each frame that coroutine writes the current alpha through
 * SetAlpha, which uses a sprite renderer if there is one, then mesh vertex colours, then the
 * material colour.
 */
using System.Collections;
using UnityEngine;

public class FadeObjectComponent : MonoBehaviour
{
	bool			fading;
	float			start, end, length;
	float			elapsedTime;
	float			alpha;
	Mesh			mesh;
	SpriteRenderer	spriteRenderer;
	Color[]			colors;

	/// <summary>
	/// parameters holds the start alpha, the end alpha and the length in seconds, in that order, so
	/// it needs at least three entries.
	/// </summary>
	public void Fade(float[] parameters)
	{
		if (fading)
		{
			// Rescales progress to the new length before length is overwritten, so the fade keeps
			// the same fraction: 0.5 s into a 1 s fade becomes 1 s into a 2 s fade. The coroutine
			// that is already running then picks up the new start, end and length.
			elapsedTime = elapsedTime * parameters[2] / length;
		}

		start	= parameters[0];
		end		= parameters[1];
		length	= parameters[2];

		if (!fading)
		{
			elapsedTime = 0;
			
			alpha = start;
			StartCoroutine(DoFade());
		}
	}

	// Disabling stops DoFade, so the next Fade starts a new one.
	void OnDisable()
	{
		fading = false;
	}

	public void SetAlpha(float alpha)
	{
		spriteRenderer = GetComponent<SpriteRenderer>();

		if (spriteRenderer)
		{
			spriteRenderer.color = new Color(1, 1, 1, alpha);
		}
		else
		{
			MeshFilter meshFilter = GetComponent<MeshFilter>();
			mesh = (meshFilter != null) ? meshFilter.mesh : null;
			if (mesh != null) colors = new Color[mesh.vertices.Length];

			if (mesh != null)
			{
				for (int i = 0; i < mesh.vertices.Length; i++)
				{
					colors[i] = new Color(1, 1, 1, alpha);
				}
				mesh.colors = colors;
			}
			else
			{
				transform.renderer.material.SetColor("_Color", new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, alpha));
			}
		}
	}

	IEnumerator DoFade()
	{
		fading = true;
		float lastTimeStamp = Time.realtimeSinceStartup;
		while (elapsedTime < length)
		{
			alpha = Mathf.Lerp(start,end,elapsedTime/length);
			SetAlpha(alpha);
			elapsedTime +=  Time.realtimeSinceStartup- lastTimeStamp;
			lastTimeStamp = Time.realtimeSinceStartup;
			yield return 0;
		}
		SetAlpha(end);
		fading = false;
	}

}
