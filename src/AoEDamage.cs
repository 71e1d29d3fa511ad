/*
 * An enemy worth 15 points. While being configured it creates an area plane as a child, and each
 * time its action runs it tells the plane to animate. The plane is destroyed along with the enemy.
 */
using UnityEngine;

public class AoEDamage : Enemy {

	public GameObject AoEPlanePrefab;

	Transform aoePlane;

	protected override void Awake () {
		base.Awake();
		points = 15;
		action = Actions.aoe;
		
	}

	protected override void Configure()
	{
		GameObject go = Instantiate(AoEPlanePrefab) as GameObject;
		aoePlane = go.transform;
		aoePlane.position = transform.position;
		// The plane is placed on the enemy, turned 45 degrees about z and parented, all before the
		// base configuration runs.
		aoePlane.Rotate(Vector3.forward, 45.0f);
		aoePlane.parent = myTransform;
		base.Configure();
	}

	protected override void Action () {
		base.Action();
		aoePlane.SendMessage("Animate");
	}

	void OnDestroy()
	{
		if (aoePlane != null)
		{
			Destroy (aoePlane.gameObject);
		}
	}
}
