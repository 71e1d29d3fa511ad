/*
 * The plainest enemy: it is worth 5 points and adds no action of its own.
 */
using UnityEngine;

public class Basic : Enemy {
	
	protected override void Awake () {
		base.Awake();
		points = 5;
		
	}

	protected override void Configure()
	{
		base.Configure();
	}
}
