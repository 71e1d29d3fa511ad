/*
 * Flashes a background mesh each time GameManager reports a new combo, and the flash is brighter
 * for a higher combo count. HighLight builds a curve of key alphas. DoHighLight then plays that
 * curve through SetAlpha over one second of scaled game time and ends at fully transparent.
 */
using System.Collections;
using UnityEngine;

public class HighlightBg : MonoBehaviour
{

	bool highlighting;
	float elapsedTime;
	Mesh mesh;
	Color[] colors;
	float[] values;

	void Awake()
	{
		SetAlpha(0);
	}
	void OnEnable()
	{
		GameManager.onNewCombo += HighLight;
	}

	void OnDisable()
	{
		GameManager.onNewCombo -= HighLight;
		// Disabling stops the flash coroutine, so the next combo starts a new one.
		highlighting = false;
	}

	public void HighLight(int n)
	{
		// Peak brightness is 0.15 per combo step: a combo of 4 gives h = 0.6, so the keys are
		// 0.45, 0.6, 0.3, 0.15, 0.
		float h = 0.15f * n;

		values = new float[] {  	0.75f * h,
									1 * h,
									0.5f * h,
									0.25f * h,
									0.0f };

		if (highlighting)
		{
			// A combo that arrives mid-flash restarts the running coroutine from zero with the new
			// curve, because that coroutine reads values again on every frame.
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

			highlighting = true;
			StartCoroutine(DoHighLight());
		}

	}


	public void SetAlpha(float alpha)
	{
		if (mesh == null)
		{
			MeshFilter meshFilter = (GetComponent("MeshFilter")) as MeshFilter;
			mesh = (meshFilter != null) ? meshFilter.mesh : null;
			if (mesh != null) colors = new Color[mesh.vertices.Length];
		}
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
			transform.renderer.material.SetColor("_EmisColor", new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, alpha));
		}
	}

	IEnumerator DoHighLight()
	{
		// Scaled time, unlike the other effects, so this flash freezes while the time scale is
		// zero.
		float animationTime = 1;
		elapsedTime = 0;

		while (elapsedTime < animationTime)
		{
			SetAlpha(FreeTweening.Interpolate(values,elapsedTime/animationTime));
		    elapsedTime += Time.deltaTime;
			yield return 0;
		}
		SetAlpha(0);
		highlighting = false;
	}
}
