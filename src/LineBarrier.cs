/*
 * Enemy that spins all the time and, when its Action fires, extends a laser along its local up
 * axis that hurts the player once per activation. Rotate runs for the object's whole life and
 * draws the laser from laserSize and laserWidth. Activate and DeActivate animate those two values,
 * while activated and busy gate the raycast so that only one hit lands before the beam pulls back.
 */
using UnityEngine;
using System.Collections;

public class LineBarrier : Enemy {
	private int playerLayer;
	private float laserSize;
	private EffectEntity effect;
	private float maxLaserSize = 1.0f;
	private float maxLaserWidth = 1.0f;
	private float laserWidth = .05f;
	private float rotateSpeed = 25.0f;
	private bool activated;
	private bool busy;
	public GameObject laser;
	private ParticleSystem sparks;

	// Use this for initialization
	protected void Awake () {
		base.Awake();
		points  = 15;
		action = Actions.laserBeam;
		// Bit mask so the raycast below tests only the Player layer.
		playerLayer = 1 << LayerMask.NameToLayer ("Player");
		effect = new EffectEntity();
		effect.lifeModifier = -1;
		transform.RotateAround(Vector3.forward, Random.Range(0.0f,360.0f));
		laser.transform.localScale = Vector3.zero;
		StartCoroutine(Rotate());
	}

	private void Start () {
		sparks = transform.GetComponentInChildren<ParticleSystem>();
		sparks.Stop();
	}

	protected override void Action() {
		// activated is cleared only at the end of DeActivate, so later Action calls are ignored
		// until the beam has fully pulled back.
		if (!activated) {
			base.Action();
			activated = true;
			StartCoroutine(Activate ());
		}
	}

	IEnumerator Rotate() {
		Ray ray = new Ray();
		float elapsedTime = 0.0f;
		while (true) {
			ray.origin = transform.position;
			transform.rotation = transform.rotation * Quaternion.AngleAxis(rotateSpeed * Time.deltaTime, Vector3.forward);
			ray.direction = transform.up.normalized;
			laser.transform.localScale = new Vector3 (laserSize * laserWidth, laserSize, laserSize); 
			if (activated && !busy) {
				// Mathf.Sin takes radians, so the width wobbles between 0.95 and 1.05; the modulo
				// only keeps the phase bounded.
				elapsedTime = (elapsedTime + Time.deltaTime * 30 ) % 360;
				laserWidth = 1.0f - Mathf.Sin(elapsedTime) * .05f;
				RaycastHit hit;
				if (laserSize > 0 && Physics.Raycast(ray, out hit, laserSize, playerLayer)) {
					busy = true;
					// The beam is cut off at the hit point, and busy blocks further hits while
					// DeActivate shrinks it.
					laserSize = (transform.position - hit.point).magnitude;
					Player.Instance.Message_NewEffect(effect);
					StartCoroutine(DeActivate());
					ActionDone();
				}
			}
			yield return 0;
		}
	}

	IEnumerator Activate () {
		float animationTime = 0.5f;
		float elapsedTime = 0.0f;
		laserSize = 0.0f;
		laserWidth = 0.0f;
		while (elapsedTime < animationTime) {
			laserWidth = Mathf.Lerp(0.0f,maxLaserWidth,elapsedTime/animationTime);
			laserSize = Mathf.Lerp(0.0f,maxLaserSize,elapsedTime/animationTime);
			elapsedTime += Time.deltaTime;
			yield return 0;
		}
		sparks.Play();
	}

	IEnumerator DeActivate () {
		sparks.Stop();
		float animationTime = 0.5f;
		float elapsedTime = 0.0f;
		while (elapsedTime < animationTime) {
			laserWidth = Mathf.Lerp(maxLaserWidth,0.0f,elapsedTime/animationTime);
			laserSize = Mathf.Lerp(maxLaserSize,0.0f,elapsedTime/animationTime);
			elapsedTime += Time.deltaTime;
			yield return 0;
		}
		busy = false;
		activated = false;
	}

	
	protected override void Message_Smashed () {
		if (activated) {
			// Setting busy before the beam pulls back keeps a smashed barrier from hitting the
			// player while it shrinks.
			busy = true;
			StartCoroutine(DeActivate());
		} 
		base.Message_Smashed();
	}

}
