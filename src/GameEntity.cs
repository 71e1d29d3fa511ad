/*
 * Base behaviour for board pieces. Awake picks the transform to move (the parent if there is one,
 * else the object itself) and stores its starting scale, and the coroutines squash, wobble, drop,
 * grow or explode the piece from there. Shrink, Scary, RecoverForm and BlowUp change this object's
 * own scale, while FallInCell and LinearScale move and scale the chosen transform, so on a child
 * object the two can differ.
 */
using UnityEngine;
using System.Collections;

public class GameEntity : MonoBehaviour {
	protected Vector3 initialScale;
	protected float gridOffset;
	protected Transform myTransform;
	protected bool completed = false;
	
	// Use this for initialization
	protected virtual void Awake () {
		myTransform = transform.parent;
		if (myTransform == null) {
			myTransform = transform;
		}
		initialScale = myTransform.localScale;
	}
	/// <summary>
	/// Adds shrinkValue to x and z and subtracts half of it from y, relative to the scale at the
	/// start, until it reaches shrinkTarget. The last frame may overshoot by one step.
	/// </summary>
	protected IEnumerator Shrink (float shrinkTarget, float speed) {
		float shrinkValue = 0;
		
		Vector3 currentScale = transform.localScale;
		
		while (shrinkValue < shrinkTarget) {
			shrinkValue += speed * Time.deltaTime;
			transform.localScale = new Vector3(currentScale.x + shrinkValue, currentScale.y - (shrinkValue * 0.5f), currentScale.z + shrinkValue);
			yield return 0;
		}
		
		yield break;
	}
	
	public void AddBrother (Transform b) {
		b.transform.parent = myTransform;
	}
	
	protected IEnumerator Scary(){
		float shrinkValue = 0;
		float shrinkTarget = 0.02f;
		float mod = 1;
		float smooth = 5f;
		// Runs until stopped: shrinkValue alternates between 0.1 and 0, so every 0.02 s the scale
		// toggles between initialScale and a squashed one.
		for(;;){
			shrinkValue += shrinkTarget * mod * smooth;
			transform.localScale = new Vector3(initialScale.x + shrinkValue, initialScale.y - (shrinkValue * 0.5f), initialScale.z + shrinkValue);
			mod*=-1;
			yield return new WaitForSeconds(shrinkTarget);
		}
	}
	
	protected IEnumerator RecoverForm (float speed, float interval) {
		float threshold = 0.01f;
		float deformValue = Mathf.Abs(initialScale.x - transform.localScale.x);
		
		// Damped swing: each pass aims at -deformValue * interval, so starting from 0.2 with
		// interval 0.5 it goes to -0.1, 0.05, -0.025, and it ends once within 0.01.
		while (Mathf.Abs(deformValue) > threshold) {
			float nextValue = -deformValue * interval;
			
			while (Mathf.Abs(nextValue - deformValue) > threshold) {
				if (deformValue < nextValue) {
					deformValue = Mathf.Clamp(deformValue + (Time.deltaTime * speed), deformValue, nextValue);
				} else {
					deformValue = Mathf.Clamp(deformValue - (Time.deltaTime * speed), nextValue, deformValue);
				}
				transform.localScale = new Vector3(initialScale.x + deformValue, initialScale.y - deformValue, initialScale.z + deformValue);
				
				yield return 0;
			}
			
			yield return 0;
		}
		
		yield break;
	}
	
	protected IEnumerator FallInCell (GameObject targetCell) {
		Vector3 startPosition = targetCell.transform.position - Vector3.forward * 20;
		Vector3 endPosition = targetCell.transform.position;
		float elapsedTime = 0f;
		float fallTime = 0.25f;
		
		myTransform.position = startPosition;
		
		// Starts 20 units towards negative z and waits before dropping. The cell position is read
		// every frame, so a moving cell is followed, and the end snaps exactly onto it.
		yield return new WaitForSeconds(0.5f);
		
		while (elapsedTime < fallTime) {
			
			elapsedTime += Time.deltaTime;
			
			endPosition = targetCell.transform.position;
			
			myTransform.position = Vector3.Lerp(startPosition, endPosition, (elapsedTime / fallTime));
			
			yield return 0;
		}
		
		myTransform.position = endPosition;
	}
	
	protected virtual bool CheckIfCellIsFree () {
		return false;
	}
	
	protected IEnumerator LinearScale () {
		float animationTime = 0.15f;
		float elapsedTime = 0f;
		
		// Two 0.15 s phases: first from a sliver with zero depth to a 0.01-wide strip at full
		// depth, then out to initialScale. completed marks the end.
		Vector3 startScale = new Vector3(initialScale.x * 0.01f, initialScale.y, 0f);
		Vector3 targetScale = new Vector3(0.01f, initialScale.y, initialScale.z);
		
		while (elapsedTime < animationTime) {
			myTransform.localScale = Vector3.Lerp(startScale, targetScale, elapsedTime / animationTime);
			elapsedTime += Time.deltaTime;
			yield return 0;
		}
		
		startScale = targetScale;
		targetScale = new Vector3(initialScale.x, initialScale.y, initialScale.z);
		elapsedTime = 0;
		
		while (elapsedTime < animationTime) {
			myTransform.localScale = Vector3.Lerp(startScale, targetScale, elapsedTime / animationTime);
			elapsedTime += Time.deltaTime;
			yield return 0;
		}
		
		myTransform.localScale = initialScale;
		completed = true;
	}
	
	protected IEnumerator BlowUp () {
		float animationTime = 0.35f;
		float elapsedTime = 0f;
		
		Vector3[] sequence = {
			new Vector3(0.75f, 0.75f, 1f),
			new Vector3(1f, 0.25f, 1f),
			new Vector3(1f, 0.25f, 1f),
			new Vector3(0.05f, 2f, 1f),
			new Vector3(0f, 3f, 1f)
		};
		
		while (elapsedTime < animationTime) {
			transform.localScale = FreeTweening.Interpolate(sequence, elapsedTime / animationTime);
			
			elapsedTime += Time.deltaTime;
			yield return 0;
		}
		
		// An Enemy-tagged piece destroys the parent of its chosen transform, so that parent must
		// exist.
		if (myTransform.CompareTag("Enemy")) {
			Destroy(myTransform.parent.gameObject);
		} else {
			Destroy(myTransform.gameObject);
		}
	}
}
