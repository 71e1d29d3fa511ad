/*
 * Tracks the player's life points, shield and grid movement through a small state machine in which
 * SwitchState starts one coroutine per state. In playable, a held mouse press that starts on the
 * player traces a route of adjacent grid cells, spending one energy per cell. On release, tracing
 * tweens the player along that route. Hitting a wall while tracing switches to crash, which
 * settles the player on a cell and returns to playable, and other objects report damage, healing
 * and shields through Message_NewEffect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Player : GameEntity {

	public GameObject shield;
	public Sprite[] visualState;
	private SpriteRenderer spriteRenderer;
	public int maxHP;
	public int HP;
	bool invulnerable;
	Renderer myRenderer;
	int gridLayer;
	int playerLayer;
	int targetsLayer;
	List<GameObject> waypointCells = new List<GameObject>();
	List<Collider> bonusInTrace = new List<Collider>();
	float movementSpeed = 0.3f;
	enum states {playable,tracing,crash,gameOver};
	states state = states.tracing;
	bool tracingRoute;
	int energyLeft;
	/// <summary>
	/// Energy gained when the route crosses a cell holding an EnergyBonus collider, and taken back
	/// if that cell is undone.
	/// </summary>
	int ENERGY_BONUS = 5;
	float INVULNERABLE_TIME=8;
	GameObject lastCell;


	public delegate void PlayerChangesHP(int p, bool moving = false);
	public static event PlayerChangesHP onPlayerChangesHP;
	public delegate void PlayerMoves(GameObject targetCell);
	public static event PlayerMoves onPlayerMoves;
	public delegate void PlayerArrives(GameObject targetCell);
	public static event PlayerArrives onPlayerArrives;
	public delegate void PlayerCrashes(GameObject targetCell);
	public static event PlayerCrashes onPlayerCrashes;
	public delegate void PlayerInvulnerable(bool status);
	public static event PlayerInvulnerable onPlayerInvulnerable;
	public delegate void PlayerGenerated(GameObject initCell);
	public static event PlayerGenerated onPlayerGenerated;
	public delegate void NewWaypoint(GameObject cell, int energyLeft);
	public static event NewWaypoint onNewWaypoint;
	public delegate void RemoveWaypoint(GameObject removedCell, GameObject newLastCell, int energyLeft);
	public static event RemoveWaypoint onRemoveWaypoint;


	static Player sInstance = null;
		
	public static Player Instance {
		
		get {
			
			if (sInstance == null) {
				
				sInstance = FindObjectOfType(typeof(Player)) as Player;
				
			}
			if (sInstance == null) {
				Debug.Log("Sin Player con qué vas a jugar?");
				GameObject singleton = new GameObject("Player");
				sInstance = singleton.AddComponent(typeof(Player)) as Player;
				
			}
			
			return sInstance;
			
		}
		
	}
	
	protected void Awake(){
		base.Awake();
		// The inspector value of maxHP is overwritten, so life starts at 3, and visualState needs
		// at least four sprites because it is indexed by HP from 0 to 3.
		HP = maxHP = 3;
		spriteRenderer = transform.GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = visualState[0];
		myRenderer = renderer;
		myRenderer.enabled=false;
		gridLayer = 1 << LayerMask.NameToLayer ("Grid");
		playerLayer = 1 << LayerMask.NameToLayer ("Player");
		targetsLayer = 1 << LayerMask.NameToLayer ("Targets");
		myTransform.position = Camera.main.transform.position + Vector3.forward;
	}
	
	private void SwitchState(states s) {
		// Re-entering the current state does nothing, so a state coroutine is not started twice;
		// each coroutine loops only while state still matches.
		if (s == state) {
			return;
		}
		state = s;
		switch (s) {
			case states.playable:
				StartCoroutine(Playable ());
				break;
			case states.tracing:
				StartCoroutine(Tracing ());
				break;
			case states.crash:
				StartCoroutine(Crash ());
				break;
			case states.gameOver:
				myRenderer.enabled = false;
				break;
		}
	}

	GameObject GetCellAt (Vector3 pos) {
		// Casts along +z from one unit before pos for two units, so a grid collider must lie
		// within one unit of pos along z.
		Ray ray = new Ray(pos - Vector3.forward, Vector3.forward);
		RaycastHit hit;
		Physics.Raycast (ray, out hit, 2.0f, gridLayer);
		return hit.collider.gameObject;
	}
	
	int forcedEnergy = -1;
	public void SetForcedEnergy(int e) {
		forcedEnergy = e;
	}

	/// <summary>
	/// Energy is set each time playable is entered; on a 6 by 8 grid the default is 48 * 3 / 4 =
	/// 36. A trace starts only when the press lands within 0.5 of exactly one Player-layer
	/// collider, that is, on the player.
	/// </summary>
	IEnumerator Playable() {
		// By the size of the grid by default
		energyLeft = forcedEnergy != -1 ? forcedEnergy : 
			((Grid.Instance.width * Grid.Instance.height) * 3) /4;
		while (state == states.playable) {
			waypointCells.Clear();
			if (Input.GetMouseButton(0)) {
				Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				RaycastHit hit;
				if (Physics.Raycast (ray, out hit, 30.0f, gridLayer) && 
				    Physics.OverlapSphere (hit.point, 0.5f, playerLayer).Length == 1) {
					bonusInTrace.Clear();
					AddWaypoint (GetCellAt(myTransform.position));
					tracingRoute = true;
					while (tracingRoute) {
						ray = Camera.main.ScreenPointToRay (Input.mousePosition);
						// Only a newly hovered cell is looked at; orthogonal neighbours are
						// processed directly, and cells farther than one diagonal step are
						// ignored.
						if (Physics.Raycast (ray, out hit, 30.0f, gridLayer) && hit.transform.position != lastCell.transform.position) {
							Vector3 hitCellPosition = hit.collider.transform.position;
							int distanceX = Mathf.RoundToInt(Mathf.Abs(hitCellPosition.x - lastCell.transform.position.x));
							int distanceY = Mathf.RoundToInt(Mathf.Abs(hitCellPosition.y - lastCell.transform.position.y));
							if (distanceX + distanceY == 1) {
								ProcessCell(hit.collider.gameObject);
							} else if (distanceX == 1 && distanceY == 1 && distanceX+distanceY == 2) {
								float preciseX = hit.point.x - lastCell.transform.position.x; 
								float preciseY = hit.point.y - lastCell.transform.position.y;
								// A diagonal move is split into two orthogonal steps through a
								// corner cell, and lastCell is read again after the first step.
								// From (0,0) to (1,1), a hit offset of (0.4, 0.7) gives (1,0) then
								// (1,1), and an offset of (0.7, 0.4) gives (0,1) then (1,1).
								if (Mathf.Abs(preciseX) <= Mathf.Abs(preciseY)) {
									ProcessCell(GetCellAt(new Vector3(hitCellPosition.x,lastCell.transform.position.y,0.0f)));
									ProcessCell(GetCellAt(new Vector3(lastCell.transform.position.x,hitCellPosition.y,0.0f)));
								} else {
									ProcessCell(GetCellAt(new Vector3(lastCell.transform.position.x,hitCellPosition.y,0.0f)));
									ProcessCell(GetCellAt(new Vector3(hitCellPosition.x,lastCell.transform.position.y,0.0f)));
								}
							}
						}
						yield return 0;
						tracingRoute = Input.GetMouseButton(0);
					}
					// A route made only of the starting cell is not a move: its energy is given
					// back, and listeners are told the player stays on its current cell.
					if (waypointCells.Count > 1) {
						SwitchState(states.tracing);
						onPlayerMoves(lastCell);
					} else {
						onPlayerArrives(Grid.Instance.playerCurrentCell);
						energyLeft++;
						waypointCells.Clear();
					}
				}
			}
			yield return 0;
		}
	}

	public bool IsInWaypoints(GameObject cell) {
		return waypointCells.Contains(cell);
	}

	public List<GameObject> returnFreeCells(List<GameObject> input){
		return input.Except(waypointCells).ToList<GameObject>();
	}

	/// <summary>
	/// Needs at least two waypoints, which ProcessCell ensures. It gives back the cell's energy,
	/// minus any bonus counted there, and makes the previous waypoint the new end.
	/// </summary>
	void UndoWaypoint(GameObject cell) {
		Collider[] overlapped = Physics.OverlapSphere (cell.transform.position, 0.5f,targetsLayer);
		foreach (Collider col in overlapped) {
			if (col.tag == "EnergyBonus" && bonusInTrace.Contains(col)) {
				energyLeft -= ENERGY_BONUS;
				bonusInTrace.Remove(col);
			}
		}
		energyLeft ++;
		onRemoveWaypoint(waypointCells[waypointCells.Count-1],waypointCells[waypointCells.Count-2], energyLeft);
		waypointCells.RemoveAt(waypointCells.Count-1);
		lastCell = waypointCells[waypointCells.Count-1];
	}

	void AddWaypoint(GameObject cell) {
		Vector3 myPosition = cell.transform.position;
		Collider[] overlapped = Physics.OverlapSphere (myPosition, 0.5f,targetsLayer);
		foreach (Collider col in overlapped) {
			if (col.tag == "EnergyBonus" && !bonusInTrace.Contains(col)) {
				energyLeft += ENERGY_BONUS;
				bonusInTrace.Add(col);
			}
		}
		if (energyLeft > 0) {
			lastCell = cell;
			waypointCells.Add (cell);
			energyLeft--;
			onNewWaypoint(cell,energyLeft);
		}
	}

	void ProcessCell(GameObject cell) {
		// Stepping back onto the second-to-last cell undoes one step instead of adding a loop; any
		// other cell is added only while energy remains.
		if (waypointCells.Count > 1 && cell == waypointCells[waypointCells.Count-2]) {
			UndoWaypoint(lastCell);
		} else if (energyLeft > 0) {
			AddWaypoint(cell);
		} 
	}

	IEnumerator Tracing () {
		// Each cell takes half of movementSpeed, so a five-cell route lasts 5 * 0.3 * 0.5 = 0.75
		// s; the width squashes to 75 % in the middle of the route and returns to normal.
		float animationTime = waypointCells.Count * movementSpeed * 0.5f;
		float elapsedTime = 0;
		Vector3[] route = new Vector3[waypointCells.Count];
		Vector3 targetPosition = transform.position;
		Quaternion qrot = Quaternion.identity;
		Vector3 movingScale = new Vector3(initialScale.x * 0.75f,initialScale.y,initialScale.z);
		Vector3[] scales = {initialScale,movingScale,movingScale,initialScale};
		int i = 0;
		while (i < route.Length) {
			route[i] = waypointCells[i].transform.position;
			i++;
		}
		// Checking state every frame lets a wall crash cut the walk short, and the final snap
		// below then runs only if no crash happened.
		while ( state == states.tracing && elapsedTime < animationTime) {
			targetPosition = FreeTweening.Interpolate(route,elapsedTime/animationTime);
			myTransform.up = Vector3.Lerp(myTransform.up,(targetPosition - myTransform.position).normalized,Time.deltaTime*30.0f);
			myTransform.position = targetPosition;
			transform.localScale = FreeTweening.Interpolate(scales,elapsedTime/animationTime);
			elapsedTime += Time.deltaTime;
			yield return 0;
		}
		transform.localScale = initialScale;
		if (state == states.tracing) {
			myTransform.position = route[route.Length-1];
			// Tracing starts only from Playable with more than one waypoint, so route holds the
			// two points this final facing needs.
			myTransform.up = (route[route.Length-1] - route[route.Length-2]).normalized;
			waypointCells.Clear();
			onPlayerArrives(lastCell);
			SwitchState(states.playable);
		}
	}

	IEnumerator Crash () {
		float animationTime = 0.25f;
		float elapsedTime = 0;
		GameObject targetCell = null;
		int targetIndex = -1;
		int index = 0;
		Collider[] colliders = Physics.OverlapSphere(myTransform.position,0.5f,gridLayer);
		foreach (Collider col in colliders) {
			// The first overlapping grid cell is taken. A later one replaces it when the current
			// pick is off the route, or when the later one comes earlier in the route.
			index = waypointCells.FindIndex(o => o.gameObject == col.gameObject);
			if ( (index != -1 && index < targetIndex) || targetIndex == -1) {
				targetCell = col.gameObject;
				targetIndex = index;
			}
		}
		onPlayerCrashes(targetCell);
		waypointCells.Clear();
		Vector3 initialPosition = myTransform.position;
		Vector3 finalPosition = targetCell.transform.position + Vector3.up * gridOffset;
		lastCell = targetCell;
		while (state == states.crash && elapsedTime < animationTime) {
			float dotProduct = Vector3.Dot(myTransform.right.normalized,finalPosition);
			float rotation = (finalPosition - myTransform.position).magnitude * dotProduct * 20.0f;
			float arc = (finalPosition - initialPosition).magnitude;
			float travelled = (finalPosition - myTransform.position).magnitude;
			float[] values = {0.0f,rotation,0.0f};
			float rot = FreeTweening.Interpolate(values,Mathf.Clamp01((arc-travelled)/arc));
			myTransform.rotation = Quaternion.Euler(myTransform.rotation.eulerAngles.x,
			                                            myTransform.rotation.eulerAngles.y,
			                                           rot);
			myTransform.position = Vector3.Lerp(initialPosition,finalPosition,elapsedTime/animationTime);
			// The random offset shrinks to zero as the 0.25 s runs out, giving a shake that
			// settles on the target cell.
			myTransform.position = myTransform.position + Vector3.one * UnityEngine.Random.value * (animationTime - elapsedTime);
			elapsedTime += Time.deltaTime;
			yield return 0;
		} 
		myTransform.position = finalPosition;
		collider.enabled = true;
		SwitchState(states.playable);
	}

	public IEnumerator GeneratePlayer(GameObject initialCell) {
		HP = maxHP;
		spriteRenderer.sprite = visualState[HP];
		myRenderer.enabled=true;
		yield return StartCoroutine( FallInCell(initialCell));
		yield return StartCoroutine(Shrink(0.2f,5.0f));
		onPlayerGenerated(initialCell);
		yield return StartCoroutine(RecoverForm(5.0f,0.25f));
		waypointCells.Clear();
		SwitchState(states.playable);
		yield break;
	}

	public IEnumerator HintCoroutine() {
		yield return StartCoroutine(Shrink(0.2f,5.0f));
		yield return StartCoroutine(RecoverForm(5.0f,0.25f));
	}

	public IEnumerator GenerateTitlePlayer(GameObject initialCell) {
		HP = maxHP;
		spriteRenderer.sprite = visualState[HP];
		myRenderer.enabled=true;
		transform.position = initialCell.transform.position;
		yield return StartCoroutine(Shrink(0.2f,5.0f));
		onPlayerGenerated(initialCell);
		yield return StartCoroutine(RecoverForm(5.0f,0.25f));
		waypointCells.Clear();
		SwitchState(states.playable);
		yield break;
	}

	void OnEnable () {
		GameManager.onGameOver += onGameOver;
	}

	void OnDisable () {
		GameManager.onGameOver -= onGameOver;
	}

	void onGameOver() {
		SwitchState (states.gameOver);
	}
  	
	protected void OnTriggerEnter(Collider other) {
		if (state == states.tracing && other.tag == "Wall") {
			// The player is turned from the contact point, and its collider is switched off so the
			// wall cannot trigger again during the crash; Crash turns it back on at the end.
			Vector3 collisionPos = collider.ClosestPointOnBounds(other.transform.position);
			myTransform.rotation = Quaternion.LookRotation (Vector3.forward,collisionPos);
			myTransform.RotateAround(Vector3.forward,90.0f);
			collider.enabled = false;
			SwitchState (states.crash);
		}
		else if (state != states.crash && other.tag == "Enemy" ||
		         other.tag == "PowerUp"|| other.tag == "EnergyBonus") {
			other.collider.enabled = false;
			other.SendMessage("Message_Smashed");
		}
	}

	void Vulnerable() {
		invulnerable=false;
		transform.BroadcastMessage("Sparkle",false,SendMessageOptions.DontRequireReceiver);
		onPlayerInvulnerable(false);
	}

	public void Message_NewEffect(EffectEntity effect) {
		// Negative modifiers are ignored while the shield is up. HP is clamped to 0..maxHP, so a
		// heal at full life still raises onPlayerChangesHP with +1.
		if (effect.lifeModifier != 0) {
			if (effect.lifeModifier < 0 && invulnerable){
				return;
			}
			HP = Mathf.Clamp(HP+effect.lifeModifier,0,maxHP);
			if (HP == 0) {
				collider.enabled = false;
			}
			onPlayerChangesHP(effect.lifeModifier, state == states.tracing);
			spriteRenderer.sprite = visualState[HP];
		}
		// A shield picked up while one is active is ignored and does not extend the timer.
		if (effect.invulnerable && !invulnerable) {
			invulnerable= true;
			onPlayerInvulnerable(true);
			Invoke("Vulnerable",INVULNERABLE_TIME);
			transform.BroadcastMessage("Sparkle",true,SendMessageOptions.DontRequireReceiver);
		}
	}
}
