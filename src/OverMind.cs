/*
 * Runs the waves of a game from events: it follows game start and game over, audio beats, placed
 * cells and smashed or lost targets, and raises column, grid-cleared and level-up events of its
 * own. Once a game starts, it waits until the grid has all its cells, then puts enemies on random
 * cells. Each beat moves the active column one step and every beatsPerPowerUp beats adds a
 * power-up. When the last enemy of a wave is gone, it raises the level, enlarges the grid and
 * starts the next wave.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OverMind : MonoBehaviour {
	private static OverMind sInstance = null;
	
	public delegate void ActivateColumn(int column);
	public static event ActivateColumn onActivateColumn;
	
	public delegate void GridCleared();
	public static event GridCleared onGridCleared;
	
	public delegate void LevelUp(int level);
	public static event LevelUp onLevelUp;
	
	public int currentLevel = 1;
	public int maxActivations = 3;
	public int beatsPerPowerUp = 8;
	public GameObject basicPrefab;
	public GameObject basicPewPrefab;
	public GameObject rocketLauncherPrefab;
	public GameObject aoeDamagePrefab;
	public GameObject lineBarrierPrefab;
	public GameObject powerUpPrefab;
	
	private bool playing;
	/// <summary>
	/// Starting at -1 makes the first beat activate column 0: (-1 + 1) % width = 0; later beats
	/// wrap at the grid width.
	/// </summary>
	private int column = -1;
	private int beats;
	private int enemiesLeft;
	private int placedCells;
	
	/// <summary>
	/// Looks the OverMind up once and caches it; if the scene has none, it makes a bare one whose
	/// template fields are all unset.
	/// </summary>
	public static OverMind Instance { 
		get {
			if (sInstance == null) {
				sInstance = FindObjectOfType(typeof (OverMind)) as OverMind;
			}
			
			if (sInstance == null) {
				Debug.Log("Sin OverMind con qué vas a jugar?");
				GameObject go = new GameObject ("OverMind");
				sInstance = go.AddComponent (typeof (OverMind)) as OverMind;
			}
			
			return sInstance;
		}
	}
	
	/// <summary>
	/// Subscriptions are made on enable and removed on disable, so a disabled or destroyed OverMind
	/// gets no more events.
	/// </summary>
	private void OnEnable () {
		GameManager.onGameStart += onGameStart;
		GameManager.onGameOver += onGameOver;
		AudioManager.onBeat += onBeat;
		Enemy.onEnemySmashed += onEnemySmashed;
		Target.onTargetNonSmashed += onTargetNonSmashed;
		Cell.onCellPlaced += onCellPlaced;
	}
	
	private void OnDisable () {
		GameManager.onGameStart -= onGameStart;
		GameManager.onGameOver -= onGameOver;
		AudioManager.onBeat -= onBeat;
		Enemy.onEnemySmashed -= onEnemySmashed;
		Target.onTargetNonSmashed -= onTargetNonSmashed;
		Cell.onCellPlaced -= onCellPlaced;
	}
	
	private void onGameStart () {
		playing = true;
		StartCoroutine(SpawnWave());
	}
	
	private void onGameOver () {
		playing = false;
	}
	
	private void onCellPlaced (GameObject cell) {
		// placedCells is never reset in this class, so each later wave waits for the running total
		// to reach the new width * height.
		placedCells++;
	}
	
	private void onBeat () {
		if (!playing) {
			return;
		}
		column = (column + 1) % Grid.Instance.width;
		onActivateColumn(column);
		
		beats++;
		// With beatsPerPowerUp 8, power-ups come on beats 8, 16, 24 and so on; beats keeps
		// counting across waves.
		if (beats % beatsPerPowerUp == 0) {
			SpawnPowerUp();
		}
	}
	
	// The wave waits until every cell of the grid has been placed.
	private IEnumerator SpawnWave () {
		while (placedCells < Grid.Instance.width * Grid.Instance.height) {
			yield return 0;
		}
		
		GameObject[] kinds = {basicPrefab, basicPewPrefab, rocketLauncherPrefab, aoeDamagePrefab, lineBarrierPrefab};
		// Random.Range with ints leaves out the upper bound, so only the first nKinds templates
		// can appear: level 1 spawns only Basic, level 3 adds BasicPew and RocketLauncher.
		// nEnemies is level + 2, capped by the grid's diagonal, so 3 at level 1.
		int nKinds = Mathf.Min(currentLevel, kinds.Length);
		int nEnemies = Mathf.Min(currentLevel + 2, Grid.Instance.diagonal);
		
		// Spawning stops early once the game is over or getRandomCell has no cell to give.
		for (int i = 0; i < nEnemies && playing; i++) {
			GameObject cell = Grid.Instance.getRandomCell();
			if (cell == null) {
				break;
			}
			GameObject container = (GameObject)Instantiate(kinds[Random.Range(0, nKinds)]);
			Enemy enemy = container.GetComponentInChildren<Enemy>();
			Cell cellScript = cell.GetComponent<Cell>();
			// Counted before Initialize; EnemyGone takes one off for each enemy smashed or lost.
			enemiesLeft++;
			enemy.Initialize(cell, cellScript.gridPosition, maxActivations, cellScript);
		}
	}
	
	private void SpawnPowerUp () {
		GameObject cell = Grid.Instance.getRandomCell();
		if (cell == null) {
			return;
		}
		PowerUp powerUp = ((GameObject)Instantiate(powerUpPrefab)).GetComponent<PowerUp>();
		Cell cellScript = cell.GetComponent<Cell>();
		// Casts 0 to 4 to PowerupKind, one of five kinds with equal odds.
		powerUp.SetType((PowerUp.PowerupKind)Random.Range(0, 5));
		powerUp.Initialize(cell, cellScript.gridPosition, maxActivations, cellScript);
	}
	
	private void onEnemySmashed (int points, GameObject placedCell, Enemy.Actions a, bool bombExploded, Color c) {
		EnemyGone();
	}
	
	private void onTargetNonSmashed (GameObject placedCell, Target.TargetTypes t) {
		// Only enemies count toward clearing the wave; a power-up that goes unsmashed does not.
		if (t == Target.TargetTypes.Enemy) {
			EnemyGone();
		}
	}
	
	private void EnemyGone () {
		enemiesLeft--;
		// The playing check keeps an enemy lost after game over from starting a new level; the
		// level rises before onLevelUp, so listeners get the new number.
		if (enemiesLeft == 0 && playing) {
			onGridCleared();
			currentLevel++;
			onLevelUp(currentLevel);
			Grid.Instance.Enlarge();
			StartCoroutine(SpawnWave());
		}
	}
}
