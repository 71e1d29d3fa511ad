/*
 * Holds the score state of a run and broadcasts game flow through static events. Start loads the
 * stored highscore and runs Engage, which resets the counters and waits for the grid and then the
 * player to be generated before announcing the start. Handlers for enemy, player and power-up
 * events update score, combo and multiplier and refresh the score bar. Losing the last HP ends the
 * game and compares the score with the highscore.
 */
using UnityEngine;
using System.Collections;

public class GameManager : MonoBehaviour {
	private static GameManager sInstance = null;
	
	public delegate void Engaging();
	public static event Engaging onEngaging;
	
	public delegate void GameStart();
	public static event GameStart onGameStart;
	
	public delegate void GameOver();
	public static event GameOver onGameOver;
	
	public delegate void GamePaused();
	public static event GamePaused onGamePaused;
	
	public delegate void GameResumed();
	public static event GameResumed onGameResumed;
	
	public delegate void newCombo(int combo);
	public static event newCombo onNewCombo;
	
	public delegate void NewMultiplier(int n);
	public static event NewMultiplier onNewMultiplier;
	
	public delegate void MultiplierLost();
	public static event MultiplierLost onMultiplierLost;
	
	public delegate void NewHighScoreIngame();
	public static event NewHighScore onNewHighscoreInGame;
	
	public delegate void NewHighScore();
	public static event NewHighScore onNewHighScore;
	
	public delegate void WorseScore();
	public static event WorseScore onWorseScore;
	
	public int score;
	public int highscore;
	public int combo = 1;
	public int multiplier;
	private bool hitWhileMoving;
	public Transform ScoreIndicator;
	public Texture2D fullScoreTexture;
	private bool highscoreBroken;
	public ParticleSystem scoreBrokenParticles;
	
	/// <summary>
	/// Finds the scene's GameManager on first use, or creates one on a new object if none exists.
	/// </summary>
	public static GameManager Instance { 
		get {
			if (sInstance == null) {
				sInstance = FindObjectOfType(typeof (GameManager)) as GameManager;
			}
			
			if (sInstance == null) {
				Debug.Log("Sin GameManager con qué vas a jugar?");
				GameObject go = new GameObject ("GameManager");
				sInstance = go.AddComponent (typeof (GameManager)) as GameManager;
			}
			
			return sInstance;
		}
	}
	
	void Start () {
		highscore = PlayerPrefs.GetInt("Highscore", 1000);
		StartCoroutine(Engage());
	}
	
	public IEnumerator Engage () {
		highscoreBroken = false;
		UpdateScoreBar();
		multiplier = 1;
		score = 0;
		combo = 1;
		onEngaging();
		yield return StartCoroutine(Grid.Instance.GenerateGrid());
		yield return StartCoroutine(Player.Instance.GeneratePlayer(Grid.Instance.centralCell));
		
		yield return new WaitForSeconds(0.5f);
		
		onGameStart();
	}
	
	private void OnEnable () {
		Enemy.onEnemySmashed += onEnemySmashed;
		Player.onPlayerChangesHP += onPlayerChangesHP;
		Player.onPlayerArrives += onPlayerStops;
		Player.onPlayerCrashes += onPlayerStops;
		PowerUp.onIncreaseMultiplier += onIncreaseMultiplier;
		PowerUp.onPowerUpTaken += HandleonPowerUpTaken;
	}
	
	private void OnDisable () {
		Enemy.onEnemySmashed -= onEnemySmashed;
		Player.onPlayerChangesHP -= onPlayerChangesHP;
		Player.onPlayerArrives -= onPlayerStops;
		Player.onPlayerCrashes -= onPlayerStops;
		PowerUp.onIncreaseMultiplier -= onIncreaseMultiplier;
		PowerUp.onPowerUpTaken -= HandleonPowerUpTaken;
	}
	
	/// <summary>
	/// A bomb scores without the combo and resets it. Otherwise the combo multiplies the points too
	/// and then grows: 10 points at multiplier 2 and combo 3 give 60, and combo becomes 4.
	/// </summary>
	private void onEnemySmashed (int points, GameObject placedCell, Enemy.Actions a, bool bombExploded, Color c) {
		if (bombExploded) {
			score += points * multiplier;
			combo = 1;
		} else {
			score += (points * multiplier * combo);
			combo++;
			onNewCombo(combo);
		}
		
		UpdateScoreBar();
	}
	
	void HandleonPowerUpTaken (GameObject placedCell, PowerUp.PowerupKind kind) {
		score += 100 * OverMind.Instance.currentLevel;
		UpdateScoreBar();
	}
	
	/// <summary>
	/// The first time score passes highscore in a run, the texture swap, particles and event happen
	/// once. The bar fill is written as the shader cutoff 1 - score / highscore, so 250 of 1000
	/// gives 0.75.
	/// </summary>
	private void UpdateScoreBar () {
		if (score > highscore && !highscoreBroken) {
			highscoreBroken = true;
			ScoreIndicator.renderer.material.mainTexture = fullScoreTexture; 
			scoreBrokenParticles.Play();
			onNewHighscoreInGame();
		}
		
		float ratio = (float)score / highscore;
		ScoreIndicator.renderer.material.SetFloat("_Cutoff", 1 - ratio);
	}
	
	private void onPlayerStops (GameObject g) {
		// When a move ends without damage, the hits of that move can raise the multiplier: three
		// smashes leave combo at 4, which gives multiplier 3 if it was lower.
		if (!hitWhileMoving && combo - 1 > multiplier) {
			multiplier = combo - 1;
			onNewMultiplier(multiplier);
		}
		combo = 1;
		hitWhileMoving = false;
	}
	
	private void onPlayerChangesHP (int p, bool moving = false) {
		if (moving) {
			hitWhileMoving = true;
		}
		if (p < 0) {
			LoseMultiplier();
		}
		
		if (Player.Instance.HP < 1) {
			ScoreIndicator.gameObject.SetActive(false);
			onGameOver();
			
			if (score > highscore) {
				// Saved under NewHighscore, not under the Highscore key that Start reads.
				PlayerPrefs.SetInt("NewHighscore", score);
				onNewHighScore();
			} else {
				onWorseScore();
			}
		}
	}
	
	private void LoseMultiplier () {
		if (multiplier > 1) {
			multiplier = 1;
			if (onMultiplierLost != null) {
				onMultiplierLost();
			}
		}
	}
	
	private void onIncreaseMultiplier () {
		// Capped at 99.
		multiplier = (multiplier < 99) ? (multiplier + 1) : multiplier;
		onNewMultiplier(multiplier);
	}
	
	public void PauseGame () {
		ScoreIndicator.gameObject.SetActive(false);
		onGamePaused();
		// Events fire before time stops. A timeScale of 0 halts coroutines that are driven by
		// Time.deltaTime or WaitForSeconds.
		Time.timeScale = 0f;
	}
	
	public void ResumeGame () {
		ScoreIndicator.gameObject.SetActive(true);
		onGameResumed();
		Time.timeScale = 1f;
	}
}
