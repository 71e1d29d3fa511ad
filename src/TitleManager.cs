/*
 * Spells the title word on the menu grid. After the grid is generated and half a second has
 * passed, it puts a letter enemy on each cell of one row, centred on the width, and makes the
 * title player on the cell below the first letter. It then raises the column event for each column
 * from left to right, columnInterval apart. Go starts it all.
 */
using UnityEngine;
using System.Collections;

public class TitleManager : MonoBehaviour {
	public delegate void ActivateTitleColumn(int column);
	public static event ActivateTitleColumn onActivateTitleColumn;
	
	public GameObject titleEnemyPrefab;
	public string word = "PLAY";
	public int row = 2;
	public Color[] colors = {Color.white};
	public float columnInterval = 0.4f;
	
	void Go () {
		StartCoroutine(Title());
	}
	
	IEnumerator Title () {
		yield return StartCoroutine(Grid.Instance.GenerateGrid());
		// Cells take half a second to fall into place before they are free.
		yield return new WaitForSeconds(0.5f);
		
		// Integer division centres the word: a 7-wide grid and "PLAY" give (7 - 4) / 2 = 1, so the
		// letters fill columns 1 to 4.
		int firstColumn = (Grid.Instance.width - word.Length) / 2;
		for (int i = 0; i < word.Length; i++) {
			GameObject cell = Grid.Instance.getCellInDistance(Grid.Instance.getCell(firstColumn + i, row).transform.position, 0.1f, true);
			if (cell == null) {
				continue;
			}
			GameObject letter = (GameObject)Instantiate(titleEnemyPrefab);
			letter.GetComponentInChildren<TextMesh>().text = word[i].ToString();
			TitleEnemy titleEnemy = letter.GetComponentInChildren<TitleEnemy>();
			Cell cellScript = cell.GetComponent<Cell>();
			// Colours cycle by letter index, so with the single default colour every letter is
			// white.
			titleEnemy.SetColor(colors[i % colors.Length]);
			titleEnemy.Initialize(cell, cellScript.gridPosition, 1, cellScript);
		}
		
		GameObject playerCell = Grid.Instance.getCellInDistance(Grid.Instance.getCell(firstColumn, row - 1).transform.position, 0.1f, true);
		yield return StartCoroutine(Player.Instance.GenerateTitlePlayer(playerCell));
		
		for (int column = 0; column < Grid.Instance.width; column++) {
			if (onActivateTitleColumn != null) {
				onActivateTitleColumn(column);
			}
			yield return new WaitForSeconds(columnInterval);
		}
	}
}
