/*
 * A base for menu buttons. Each button finds its MenuManager ancestor, starts hidden and
 * unclickable, and shows itself when a Message_AnimateIn arrives. On Message_ClickDown it plays
 * the chosen click animation, then calls DoPerformAction, which subclasses override with their own
 * behaviour. Message_AnimateOut hides the button again. The locked flag stops a second click from
 * starting a new sequence while one is still running.
 */
using UnityEngine;
using System.Collections;

public class Buttons : MonoBehaviour
{
	public delegate void ButtonClicked(string action);
	
	public static event ButtonClicked onButtonClicked;
	
	public enum ClickAnimations { Pulse, Push, TwoSides, None };
	public enum animations { Fade, Sparkle, None };
	
	public ClickAnimations clickAnimation;
	public animations chosenAnimation;

	/// <summary>
	/// These are the fade-in and fade-out triples sent with the Fade message. The first two values
	/// of each mirror the other, and both share 0.25 as the third value.
	/// </summary>
	private float[] fadeInParameters = { 0.0f, 1.0f, 0.25f};
	private float[] fadeOutParameters = { 1.0f, 0.0f, 0.25f};
	private float lastTimeStamp;
	private bool locked;
	protected bool passive;
	protected GameObject menuManager;
	
	//componente
	private Mesh mesh;
	private Color[] colors;
	
	protected void OnButtonClicked(string action)
	{
		onButtonClicked(action);
	}
	
	void Start()
	{
	}
	
	private void Awake()
	{
		// MenuManager
		menuManager = null;
		Transform trans = transform.parent;
		// This climbs parent by parent until it reaches an object named MenuManager. If it runs
		// past the root, menuManager is left null.
		while (trans.name != "MenuManager")
		{
			trans = trans.parent;
			if (trans == null)
			{
				break;
			}
		}
		if (trans == null)
		{
			Debug.Log("MenuManager not found");
		}
		menuManager = (trans != null) ? trans.gameObject : null;

		lastTimeStamp = Time.realtimeSinceStartup;
		
		// Fade buttons start at alpha 0, and None buttons start with their renderer off. Their
		// collider stays off until Message_AnimateIn, so hidden buttons cannot be hit.
		switch (chosenAnimation)
		{
			case animations.Fade: 
				BroadcastMessage("SetAlpha", 0, SendMessageOptions.DontRequireReceiver);
				break;
			
			case animations.None:
				renderer.enabled = false;
				break;
		}
		
		if (collider)
		{
			collider.enabled = false;
		}
		
		// The passive flag stays true unless a subclass picks an action in its Start.
		passive = true;
		locked = false;
	}
	
	private void Message_ClickDown()
	{
		if (locked)
		{
			return;
		}
		
		StartCoroutine(Execute());
	}
	
	private IEnumerator Execute()
	{
		// The lock covers the animation and the action, so a ClickDown that arrives during the
		// animation is ignored.
		locked = true;
		
		switch (clickAnimation)
		{
			case ClickAnimations.Pulse:
				yield return StartCoroutine(AnimationPulse());
				break;
			
			case ClickAnimations.None:
				break;
			
			case ClickAnimations.TwoSides:
				yield return StartCoroutine(GetComponentInChildren<TwoSidesComponent>().Animate());
				break;
			
			case ClickAnimations.Push:
				// The Push case does not wait. It sends the message and the action runs in the
				// same frame.
				SendMessageUpwards("Push");
				break;
		}
		
		DoPerformAction();
		locked = false;
	}
	
	private IEnumerator AnimationPulse()
	{
		Vector3 current_scale = transform.localScale;
		  
		float elapsed_time = 0.0f;
		float tween_time = 0.2f;
		// The timing uses real time rather than frame deltaTime, so the pulse still finishes while
		// Time.timeScale is 0.
		lastTimeStamp = Time.realtimeSinceStartup;
		
		// These are scale keyframes spread over 0.2 s. The button shrinks to 0.85, overshoots to
		// 1.10 and settles back at 1.0.
		float[] s_values = {
			1.0f,
			0.95f,
			0.85f,
			0.95f,
			1.10f,
			1.0f
		};
		
		while (elapsed_time < tween_time)
		{
			float s = FreeTweening.Interpolate(s_values, elapsed_time / tween_time);
			transform.localScale = current_scale * s;
			
			yield return 0;
			
			elapsed_time += Time.realtimeSinceStartup - lastTimeStamp;
			lastTimeStamp = Time.realtimeSinceStartup;
		}
		
		// The saved scale is restored exactly, because the last frame of the loop may stop short
		// of the final keyframe.
		transform.localScale = current_scale;
		locked = false;
	}
	
	public virtual void DoPerformAction() {}
	
	private void Message_ClickUp()
	{
		DoClickUp();
	}
	
	public virtual void DoClickUp() {}
	
	private void Message_AnimateIn()
	{
		renderer.enabled = true;

		switch (chosenAnimation)
		{
			case animations.Fade:
				BroadcastMessage("Fade", fadeInParameters, SendMessageOptions.DontRequireReceiver);
				break;

			case animations.Sparkle:
				BroadcastMessage("Sparkle", true, SendMessageOptions.DontRequireReceiver);
				break;

			case animations.None:
				renderer.enabled = true;
				break;
		}
		
		enabled = true;

		if (collider)
		{
			collider.enabled = true;
		}
	}
	
	private void Message_AnimateOut()
	{
		switch (chosenAnimation)
		{
			case animations.Fade:
				BroadcastMessage("Fade", fadeOutParameters, SendMessageOptions.DontRequireReceiver);
				break;

			case animations.Sparkle:
				BroadcastMessage("Sparkle", false, SendMessageOptions.DontRequireReceiver);
				break;
			
			case animations.None:
				renderer.enabled = false;
				break;
		}
		
		enabled = false;
		
		if (collider)
		{
			collider.enabled = false;
		}
	}
}
