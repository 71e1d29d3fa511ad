/*
 * Hurts the player by one life point through a trigger volume that is either a repeating pulse
 * (damage) or a one-shot expanding blast (explosion). Animate starts the coroutine for that kind,
 * and busy stops a second call from starting another animation while one is running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AoEField : MonoBehaviour {
	public enum aoeEffects {damage,explosion};
	public aoeEffects aoeEffect;
	private EffectEntity effect;
	private bool busy;
	
	// Use this for initialization
	void Awake () {
		effect = new EffectEntity();
		effect.lifeModifier = -1;
		// aoeEffect must already be set in the inspector when Awake runs; the damage kind stays at
		// zero scale until it is animated.
		if (aoeEffect == aoeEffects.explosion) {
			tag = "EnemyExplosion";
		} else {
			transform.localScale = Vector3.zero;
		}
	}

	void OnTriggerEnter(Collider other) {
		if (other.tag == "Player") {
			Player.Instance.Message_NewEffect(effect);
			// Turning the collider off limits the player to one hit; AoEAnimation turns it back on
			// for the next pulse.
			collider.enabled = false;
		}
	}	

	void Animate() {
		if (!busy) {
			busy = true;
			switch(aoeEffect) {
				case aoeEffects.damage :
					StartCoroutine(AoEAnimation());
					break;
				case aoeEffects.explosion :
					StartCoroutine(ExpandExplosion());
					break;
			}
		}
	}

	IEnumerator ExpandExplosion () {
		float elapsedTime = 0.0f;
		float animationTime = 0.65f;
		float[] sizes = {0.0f,2.2f,2.3f,2.4f};
		while (elapsedTime < animationTime) {
			transform.localScale = Vector3.one * FreeTweening.Interpolate(sizes,elapsedTime/animationTime);
			elapsedTime += Time.deltaTime;
			yield return 0;
		}
		// After the 0.65 s growth to 2.4 the collider goes off, Fade receives {1, 0, 0.4875}, and
		// the volume grows to 2.6 before the object is destroyed, so busy stays set.
		collider.enabled = false;
		float[] values = {1,0,animationTime*0.75f};
		elapsedTime = 0;
		gameObject.SendMessage("Fade", values,SendMessageOptions.DontRequireReceiver);
		sizes = new float[] {1.4f,1.6f};
		while (elapsedTime < animationTime) {
			transform.localScale = Vector3.one * Mathf.Lerp (2.4f ,2.6f, elapsedTime/animationTime);
			elapsedTime += Time.deltaTime;
			yield return 0;
		}
		Destroy(gameObject);
	}

	IEnumerator AoEAnimation() {
		collider.enabled = true;
		float elapsedTime = 0.0f;
		float animationTime = 1.30f;
		float[] sizes = {0.0f,1.5f, 1.5f,1.5f,0.0f};
		while (elapsedTime < animationTime) {
			float planeSize = FreeTweening.Interpolate(sizes, elapsedTime/animationTime);
			elapsedTime += Time.deltaTime;
			transform.localScale = Vector3.one * planeSize;
			yield return 0;
		}
		transform.localScale = Vector3.zero;
		busy = false;
	}
}
