/*
 * An enemy worth 5 points. When its action fires, it turns toward the player for half a second,
 * then spawns a laser aimed at the player and reports the action.
 */
using UnityEngine;
using System.Collections;

public class BasicPew : Enemy 
{
	public GameObject laserPrefab;
	GameObject laser;

	protected override void Awake()
	{
		base.Awake();
		points = 5;
		action = Actions.pew;
		
	}

	protected override void Action()
	{
		base.Action ();
		StartCoroutine(AimAndShoot());
	}
	
	IEnumerator AimAndShoot()
	{
		float animationTime = 0.5F;
		float elapsedTime = 0.0F;
		
		Transform follow = Player.Instance.transform;
		while (elapsedTime < animationTime)
		{
			Quaternion qrot = Quaternion.LookRotation(Vector3.forward, follow.position - transform.position);
			// The Slerp fraction elapsed/0.5 climbs toward 1, so each frame moves a larger share
			// of the remaining turn. The turn ends close to facing the player.
			transform.rotation = Quaternion.Slerp(transform.rotation, qrot, elapsedTime/animationTime);
			elapsedTime += Time.deltaTime;
			yield return 0;
		}

		// An enemy that starts exploding while it aims fires nothing and never calls ActionDone.
		if (exploding)
		{
			yield break;
		}

		laser = Instantiate(laserPrefab, transform.position + transform.up*0.4F, Quaternion.identity) as GameObject;
		AddBrother(laser.transform);

		Quaternion newRotation = Quaternion.LookRotation(transform.forward, follow.position - transform.position);
		laser.transform.rotation = newRotation;

		ActionDone();
	}
}
