/*
 * The base for all enemies on the grid. On setup it turns its Shield sibling, and it listens for
 * bombs. When its column is activated it reports through onEnemyAction and runs its own Action. It
 * dies either by being smashed by the player or by a bomb's delayed explosion. Both paths set the
 * exploding flag, turn off every collider, raise onEnemySmashed once and destroy the parent
 * object.
 */
using UnityEngine;

public class Enemy : Target {
	
	public delegate void EnemySmashed(int points, GameObject placedCell, Actions action, bool bombExploded, Color c);
	public static event EnemySmashed onEnemySmashed;

	public delegate void EnemyAction(Actions action, int row);
	public static event EnemyAction onEnemyAction;

	public enum Actions { none, pew, homingMissile, laserBeam, aoe};
	protected int points;
	
	protected Color unabledColor = Color.gray;

	public Actions action = Actions.none;

	protected override void Awake () {
		base.Awake();
		targetType = TargetTypes.Enemy;
	}

	protected void selfRotate()
	{

		// The angle starts as a random multiple of 90. Each edge then overrides it, and later
		// checks win. For example, a cell at gridPos {0,0} first gets -90, then 180, so a corner
		// takes the column-edge angle.
		float angle = Random.Range(0, 4) * 90 ;

		// Correcion horaria de la nave, que se "atasca" en las esquinas.
		if (gridPos[1] == 0)
		{
			angle = -90;
		}
		
		if (gridPos[1] == Grid.Instance.height - 1)
		{
			angle = 90;
		}
		
		if (gridPos[0] == 0)
		{
			angle = 180;
		}
		
		if (gridPos[0] == Grid.Instance.width - 1)
		{
			angle = 0;
		}
		// Only siblings named Shield under the shared parent are turned. The angle is converted to
		// radians before being passed.
		foreach (Transform brother in transform.parent)
		{
			if (brother.name == "Shield")
			{
				brother.RotateAround(Vector3.forward, angle * Mathf.Deg2Rad);
			}
		}
	}
	
	public override void Initialize(GameObject cell, int[] gridp, int maxActivations, Cell cellScript)
	{
		base.Initialize(cell, gridp, maxActivations, cellScript);
		selfRotate();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		PowerUp.onBombActivated += onBombActivated;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		PowerUp.onBombActivated -= onBombActivated;
	}

	protected void onBombActivated(Vector3 pos)
	{
		// The explosion is delayed by 0.25 s per unit of distance from the bomb, so an enemy 4
		// units away explodes after 1 s.
		float delay = (pos - myTransform.position).magnitude * 0.25F;
		Invoke("Explodes", delay);
	}

	protected virtual void Action()
	{

	}

	protected void ActionDone()
	{
		onEnemyAction(action, gridPos[1]);
	}

	protected void OnTriggerEnter(Collider other)
	{
		if (other.tag == "EnemyExplosion" && !exploding)
		{
			DestroyAndFreeCell();
		}
	}

	protected override void onActivateColumn(int column)
	{
		// Enemies that are already exploding ignore the column. The base call may change that
		// state, so exploding is checked again before Action runs.
		if (column == gridPos[0] && !exploding)
		{
			onEnemyAction(Actions.none, gridPos[1]);
			base.onActivateColumn(column);
			if (!exploding)
			{
				Action();
			}
		}
	}

	// Message_Smashed se procesa cuando las naves enemigas son destruidas por el player.
	protected override void Message_Smashed()
	{
		// The exploding guard makes sure the score event fires only once, even if a smash and a
		// bomb both reach the enemy.
		if (exploding)
		{
			return;
		}

		collider.enabled = false;
		exploding = true;
		foreach (Transform brother in myTransform)
		{
			brother.collider.enabled = false;
		}

		if (points == 0)
		{
			Debug.Log("Puntuacion sin definir");
		}

		onEnemySmashed(points, placedCell, action, false, myColor);
		// The parent is destroyed rather than this object, which also removes the siblings, such
		// as the shield.
		Destroy(transform.parent.gameObject);
	}

	// Explodes se procesa cuando las bombas que dejan los aliados llegan a las naves enemigs en su camino.
	protected void Explodes()
	{
		if (exploding)
		{
			return;
		}

		collider.enabled = false;
		exploding = true;
		foreach (Transform brother in myTransform)
		{
			brother.collider.enabled = false;
		}

		if (points == 0)
		{
			Debug.Log("Puntuacion sin definir");
		}

		onEnemySmashed(points, placedCell, action, true, myColor);
		Destroy(transform.parent.gameObject);
	}
}
