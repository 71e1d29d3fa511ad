/*
 * Makes its renderer visible. If fadeOnStart is set, it sends Fade with {1, 0, 0.5} and destroys
 * its own object one second later.
 */
using UnityEngine;

public class ScreenFader : MonoBehaviour
{
	public bool fadeOnStart;
	
	void Start()
	{
		renderer.enabled = true;
		
		if (fadeOnStart)
		{
			float[] parameters = { 1.0f, 0.0f, 0.5f};
			
			gameObject.SendMessage("Fade", parameters);
			Invoke("Delete", 1.0f);
		}
	}
	
	void Delete()
	{
		Destroy(gameObject);
	}
}
