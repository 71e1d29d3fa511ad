/*
 * Moves its particle system to a point, tints its particles and plays it, with the system fetched
 * once in Awake.
 */
using UnityEngine;

public class ParticlesController : MonoBehaviour {
	ParticleSystem particles;
	
	void Awake () {
		particles = GetComponent<ParticleSystem>();
	}
	
	public void playAt (Vector3 position, Color c) {
		transform.position = position;
		particles.startColor = c;
		particles.Play();
	}
}
