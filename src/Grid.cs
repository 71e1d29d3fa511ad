/*
 * Builds and grows the board of cell objects and tracks which cells are free for spawning. Cells
 * live in a row-major list read by getCell. freeCells is kept up to date by event handlers: placed
 * cells join it, the cell under the player leaves it, and cells vacated by enemies, targets and
 * power-ups return to it. getRandomCell and getCellInDistance hand out a free cell and remove it
 * from the pool, so the same cell is not handed out twice until an event frees it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Grid : MonoBehaviour {
	private static Grid sInstance = null;
	public delegate void NewGridSize();
	public static event NewGridSize onNewGridSize;
	
	public int width;
	public int height;
	public int diagonal;
	public GameObject cellPrefab;
	public GameObject leftBlackPanel;
	public GameObject rightBlackPanel;
	private GameObject _playerCurrentCell;
	public GameObject playerCurrentCell { get { return _playerCurrentCell; } }
	List<GameObject> freeCells = new List<GameObject>();
	List<GameObject> grid = new List<GameObject>();
	public GameObject centralCell;
	
	/// <summary>
	/// Finds the scene's Grid on first use, or creates one on a new object if none exists.
	/// </summary>
	public static Grid Instance { 
		get {
			if (sInstance == null) {
				sInstance = FindObjectOfType(typeof (Grid)) as Grid;
			}
			
			if (sInstance == null) {
				Debug.Log("Sin grid con qué vas a jugar?");
				GameObject go = new GameObject ("Grid");
				sInstance = go.AddComponent (typeof (Grid)) as Grid;
			}
			
			return sInstance;
		}
	}
	
	public IEnumerator GenerateGrid () {
		// Roughly 55% of the cell count, so 5 x 4 gives 11.
		diagonal = Mathf.RoundToInt(width * height * 0.55f);
		
		if (freeCells.Count > 0) {
			// Only objects still listed as free are destroyed before the pool is cleared.
			foreach (GameObject c in freeCells) {
				Destroy(c);
			}
		}
		freeCells.Clear();
		
		List<GameObject> genList = new List<GameObject>();
		GameObject tmp;
		PlaceBlackPanels();
		
		for (int j = 0; j < height; j++) {
			for (int i = 0; i < width; i++) {
				tmp = (GameObject)Instantiate(cellPrefab, this.transform.position + new Vector3(i, j, -10), Quaternion.identity);
				Cell cellScript = tmp.GetComponent<Cell>();
				cellScript.gridPosition = new int[2] {i, j};
				
				// Integer division picks the middle, so (2, 2) on a 5 x 4 board.
				if (i == width / 2 && j == height / 2) {
					centralCell = tmp;
				}
				
				tmp.transform.parent = this.transform;
				grid.Add(tmp);
				genList.Add(tmp);
				// One cell per frame, rows from the bottom up. Each cell is also queued in genList
				// for the drop.
				yield return 0;
			}
		}
		
		onNewGridSize();
		
		//Random fall in
		for (int k = 0; k < (height * width); k++) {
			// Each cell is drawn once at random, removed from genList and told to fall in, one
			// every 0.035 s.
			int rand = Random.Range(0, genList.Count);
			tmp = genList[rand];
			genList.RemoveAt(rand);
			tmp.SendMessage("Message_FallToPlace");
			yield return new WaitForSeconds(0.035f);
		}
		yield return new WaitForSeconds(0.05f);
	}
	
	public void Enlarge () {
		// Grows the shorter side: 8 x 5 (ratio 1.6) gets a column and becomes 9 x 5, and 9 x 5
		// (ratio 1.8) then gets a row. The coroutine receives the old size as its index, and the
		// size is raised right after the coroutine starts.
		if ((float)width / height > 1.6f) {
			StartCoroutine(GenerateRow(height));
			height++;
		} else {
			StartCoroutine(GenerateColumn(width));
			width++;
		}
		
		diagonal = Mathf.RoundToInt(width * height * 0.55f);
		PlaceBlackPanels();
		
		onNewGridSize();
	}
	
	private void PlaceBlackPanels () {
		// The panels span twice the board height, centred on the middle row, just outside columns
		// 0 and width - 1.
		leftBlackPanel.transform.localScale = new Vector3(3f, height*2, 1f);
		leftBlackPanel.transform.position = new Vector3(-2f, height * 0.5f - 0.5f, 0f);
		
		rightBlackPanel.transform.localScale = new Vector3(3f, height*2, 1f);
		rightBlackPanel.transform.position = new Vector3(width + 1f, height * 0.5f - 0.5f, 0f);
	}
	
	private IEnumerator GenerateColumn (int n) {
		//First gen
		for (int i = 0; i < height; i++) {
			Vector3 cellPosition = this.transform.position + new Vector3(n, i, 0);
			GameObject tmp = (GameObject)Instantiate(cellPrefab, cellPosition, Quaternion.identity);
			Cell cellScript = tmp.GetComponent<Cell>();
			cellScript.gridPosition = new int[2] {n, i};
			// Inserts at the end of row i in the widened layout. With an old width of 4, row 0
			// gets index 4 and row 1 gets index 9, because earlier rows already hold 5 cells.
			grid.Insert(n + (i * (n+1)), tmp);
			tmp.transform.parent = this.transform;
			tmp.SendMessage("Message_SetPosition", cellPosition);
			yield return new WaitForSeconds(Random.value * 0.1f);
		}
		
		//Second lits
		yield return new WaitForSeconds(1f);
		
		// After a 1 s pause, every cell is lit one after another, 0.025 s apart.
		for (int j = 0; j < height; j++) {
			for (int i = 0; i < width; i++) {
				getCell(i, j).GetComponent<Cell>().IlluminateCell();
				yield return new WaitForSeconds(0.025f);
			}
		}
	}
	
	private IEnumerator GenerateRow (int n) {
		//First gen
		for (int i = 0; i < width; i++) {
			Vector3 cellPosition = this.transform.position + new Vector3(i, n, 0);
			GameObject tmp = (GameObject)Instantiate(cellPrefab, cellPosition, Quaternion.identity);
			Cell cellScript = tmp.GetComponent<Cell>();
			cellScript.gridPosition = new int[2] {i, n};
			// Appending a row needs no shifting, because index i + n * width is past every
			// existing row.
			grid.Insert(i + (n*width), tmp);
			tmp.transform.parent = this.transform;
			tmp.SendMessage("Message_SetPosition", cellPosition);
			yield return new WaitForSeconds(Random.value * 0.1f);
		}
		
		//Second lits
		yield return new WaitForSeconds(1f);
		
		for (int i = 0; i < width; i++) {
			for (int j = 0; j < height; j++) {
				getCell(i, j).GetComponent<Cell>().IlluminateCell();
				yield return new WaitForSeconds(0.025f);
			}
		}
	}
	
	public GameObject getCell (int x, int y) {
		// Row-major: on a board of width 5, (2, 3) is index 17.
		return grid[x + (y * width)];
	}
	
	public GameObject getRandomCell () {
		// Works on the list that Player.returnFreeCells returns for the pool, minus the player's
		// cell. Only the chosen cell leaves the pool itself.
		List<GameObject> freeCells = Player.Instance.returnFreeCells(this.freeCells);
		freeCells.Remove(playerCurrentCell);
		
		int rand = Random.Range(0, freeCells.Count);
		// An empty list gives null. Random.Range(0, 0) above returns 0, and that value goes
		// unused.
		if (freeCells.Count < 1)
			return null;
		
		GameObject rGO = freeCells[rand].gameObject;
		this.freeCells.Remove(rGO);
		return rGO;
	}
	
	public GameObject getCellInDistance (GameObject origin, float maxDistance, bool near) {
		if (freeCells.Count == 0) {
			return null;
		}
		
		if (near) {
			// Sorts the pool itself by distance, nearest first when near is true and farthest
			// first otherwise.
			freeCells.Sort((x, y) => { return (x.transform.position - origin.transform.position).magnitude.CompareTo((y.transform.position - origin.transform.position).magnitude); });
		} else {
			freeCells.Sort((x, y) => { return (y.transform.position - origin.transform.position).magnitude.CompareTo((x.transform.position - origin.transform.position).magnitude); });
		}
		
		GameObject rGO = freeCells[0].gameObject;
		// A maxDistance of 0 means no limit. If the first candidate lies beyond maxDistance, null
		// is returned and the pool keeps the cell.
		if (maxDistance != 0f) {
			if ((origin.transform.position - rGO.transform.position).magnitude > maxDistance)
				return null;
		}
		
		freeCells.RemoveAt(0);
		return rGO;
	}
	
	public GameObject getCellInDistance (Vector3 origin, float maxDistance, bool near) {
		if (freeCells.Count == 0) {
			return null;
		}
		
		if (near) {
			freeCells.Sort((x, y) => { return (x.transform.position - origin).magnitude.CompareTo((y.transform.position - origin).magnitude); });
		} else {
			freeCells.Sort((x, y) => { return (y.transform.position - origin).magnitude.CompareTo((x.transform.position - origin).magnitude); });
		}
		
		GameObject rGO = freeCells[0].gameObject;
		if (maxDistance != 0f) {
			if ((origin - rGO.transform.position).magnitude > maxDistance)
				return null;
		}
		
		freeCells.RemoveAt(0);
		return rGO;
	}
	
	//Events
	private void onEnemySmashed (int points, GameObject placedCell, Enemy.Actions a, bool bombExploded, Color c) {
		// A cell returns to the pool only if the player is not on it and it is not already listed.
		if (playerCurrentCell != placedCell && !freeCells.Contains(placedCell)) {
			freeCells.Add(placedCell);
		}
	}
	
	private void onTargetNonSmashed (GameObject placedCell, Target.TargetTypes t) {
		if (playerCurrentCell != placedCell && !freeCells.Contains(placedCell)) {
			freeCells.Add(placedCell);
		}
	}
	
	private void onPowerUpTaken (GameObject placedCell, PowerUp.PowerupKind kind) {
		if (playerCurrentCell != placedCell && !freeCells.Contains(placedCell)) {
			freeCells.Add(placedCell);
		}
	}
	
	private void onPlayerArrives (GameObject targetCell) {
		// The player's previous cell rejoins the pool and the arrival cell leaves it.
		freeCells.Add(playerCurrentCell);
		_playerCurrentCell = targetCell;
		freeCells.Remove(targetCell);
	}
	
	private void onPlayerCrashes (GameObject targetCell) {
		freeCells.Remove(targetCell);
		
		// A crash also takes the target cell out of the pool. The previous cell rejoins unless it
		// is the same cell or is already listed.
		if (playerCurrentCell != targetCell && !freeCells.Contains(playerCurrentCell)) {
			freeCells.Add(playerCurrentCell);
		}
		
		_playerCurrentCell = targetCell;
	}
	
	private void onPlayerGenerated (GameObject initCell) {
		_playerCurrentCell = initCell;
		freeCells.Remove(initCell);
	}
	
	private void onCellPlaced (GameObject cell) {
		freeCells.Add(cell);
	}
	
	private void OnEnable () {
		Enemy.onEnemySmashed += onEnemySmashed;
		Target.onTargetNonSmashed += onTargetNonSmashed;
		// Cancelled targets free their cell the same way as targets that were not smashed.
		Target.onTargetCancelled += onTargetNonSmashed;
		PowerUp.onPowerUpTaken += onPowerUpTaken;
		Player.onPlayerArrives += onPlayerArrives;
		Player.onPlayerCrashes += onPlayerCrashes;
		Player.onPlayerGenerated += onPlayerGenerated;
		Cell.onCellPlaced += onCellPlaced;
	}
	
	private void OnDisable () {
		Enemy.onEnemySmashed -= onEnemySmashed;
		Target.onTargetNonSmashed -= onTargetNonSmashed;
		Target.onTargetCancelled -= onTargetNonSmashed;
		PowerUp.onPowerUpTaken -= onPowerUpTaken;
		Player.onPlayerArrives -= onPlayerArrives;
		Player.onPlayerCrashes -= onPlayerCrashes;
		Player.onPlayerGenerated -= onPlayerGenerated;
		Cell.onCellPlaced -= onCellPlaced;
	}
}
