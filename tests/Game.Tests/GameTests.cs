/*
 * Plays rounds of the Game scene through the Play harness and checks rules by reading the game's
 * singletons and printed lines. The rules covered are the opening fall of the grid, column beats,
 * energy spent while tracing, combo scoring and level-ups, shields, power-ups, enemy attacks and
 * the game-over flow. PowerUpAt and EnemyAt put an object straight onto a chosen cell instead of
 * waiting for the game to spawn one. Where the timing is not fixed, tests call Engine.Step one
 * frame at a time and stop at the first change they are waiting for.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests {
	/// <summary>
	/// Takes the cell within 0.1 units of grid position x,y, clones the power-up prefab and
	/// initializes it there. The power-up is returned so a test can later check whether it was
	/// taken or expired.
	/// </summary>
	static PowerUp PowerUpAt(PowerUp.PowerupKind kind, int x, int y) {
		GameObject cell = Grid.Instance.getCellInDistance(Play.Cell(x, y), 0.1f, true);
		Cell cellScript = cell.GetComponent<Cell>();
		PowerUp powerUp = ((GameObject)Object.Instantiate(OverMind.Instance.powerUpPrefab)).GetComponent<PowerUp>();
		powerUp.SetType(kind);
		powerUp.Initialize(cell, cellScript.gridPosition, 3, cellScript);
		return powerUp;
	}

	static GameObject EnemyAt(GameObject prefab, int x, int y) {
		GameObject cell = Grid.Instance.getCellInDistance(Play.Cell(x, y), 0.1f, true);
		Cell cellScript = cell.GetComponent<Cell>();
		GameObject container = (GameObject)Object.Instantiate(prefab);
		// The Enemy script sits on a child of the prefab's container, so it is found with
		// GetComponentInChildren. The whole container is returned.
		container.GetComponentInChildren<Enemy>().Initialize(cell, cellScript.gridPosition, 3, cellScript);
		return container;
	}

	[Fact]
	public void GameStartsWithTheGridFallingInTheShipOnTheCentralCellAndColumnsOnTheBeat() {
		Play play = new Play("Game");
		List<int> columns = new List<int>();
		OverMind.ActivateColumn record = columns.Add;
		OverMind.onActivateColumn += record;
		try {
			play.Do("wait 4");
			// One drop sound per cell is expected: 25 cells for a first grid 5 columns wide.
			Assert.Equal(25, play.lines.Count(l => l == "sound: BlupSound"));
			Assert.Equal(Grid.Instance.centralCell.transform.position, Player.Instance.transform.position);
			Assert.Contains("sound: MainTheme", play.lines);
			Assert.Equal(new Vector3(2, 1.9f, Camera.main.transform.position.z), Camera.main.transform.position);
			int beats = columns.Count;
			play.Do("wait 2.4");
			Assert.Equal(beats + 3, columns.Count);
			// Columns are expected to fire in order 0 to 4 and then wrap, so the i-th beat is
			// column i % 5.
			Assert.Equal(Enumerable.Range(0, columns.Count).Select(i => i % 5), columns);
			GameObject far = Grid.Instance.getCellInDistance(Grid.Instance.centralCell, 0, false);
			// The farthest cell lies 2 cells off the centre on both axes, so its distance is √(2²
			// + 2²) = √8.
			Assert.Equal(Mathf.Sqrt(8), (far.transform.position - Grid.Instance.centralCell.transform.position).magnitude, 3);
		} finally {
			OverMind.onActivateColumn -= record;
		}
	}

	[Fact]
	public void TracingSpendsEnergyStepsBackAndTheShipFliesTheRoute() {
		Play play = new Play("Game");
		List<int> energy = new List<int>();
		Player.NewWaypoint added = (cell, left) => energy.Add(left);
		Player.RemoveWaypoint removed = (cell, last, left) => energy.Add(left);
		Player.onNewWaypoint += added;
		Player.onRemoveWaypoint += removed;
		try {
			play.Do("wait 4", "drag 2,2 2,1 2,0 2,1", "wait 1");
			// Pressing on the ship's own cell already spends a point, giving 17. Cells 2,1 and 2,0
			// give 16 and 15. Stepping back onto 2,1 removes the last waypoint and gives one point
			// back, giving 16.
			Assert.Equal(new[] { 17, 16, 15, 16 }, energy);
			Assert.Equal(Play.Cell(2, 1), Player.Instance.transform.position);
			play.Do("drag 2,1", "wait 1");
			// A drag that only presses the ship's cell must leave the ship where it is.
			Assert.Equal(Play.Cell(2, 1), Player.Instance.transform.position);
			PowerUpAt(PowerUp.PowerupKind.energy, 1, 1);
			energy.Clear();
			play.Do("wait 0.5", "drag 2,1 1,1");
			// After the earlier flight, energy is back to 17 at the start press. Stepping onto the
			// energy power-up at 1,1 raises it to 21.
			Assert.Equal(new[] { 17, 21 }, energy);
		} finally {
			Player.onNewWaypoint -= added;
			Player.onRemoveWaypoint -= removed;
		}
	}

	[Fact]
	public void SmashingTheWaveScoresByComboRaisesTheMultiplierAndLevelsUp() {
		Play play = new Play("Game");
		Assert.DoesNotContain("host: cannot", play.Do("wait 4", Play.WaveRoute, "wait 1.7", "show", "wait 1.3"));
		GameManager game = GameManager.Instance;
		// Three kills worth 5 each, at combo steps 1, 2 and 3: 5 + 10 + 15 = 30.
		Assert.Equal(5 * (1 + 2 + 3), game.score);
		Assert.Equal(3, game.multiplier);
		Assert.Equal(2, OverMind.Instance.currentLevel);
		Assert.Equal(6, Grid.Instance.width);
		// At level 2 the grid is 6 wide. The camera centres on columns 0 to 5, at (0 + 5) / 2 =
		// 2.5, where it was at 2 for 5 columns.
		Assert.Equal(2.5f, Camera.main.transform.position.x, 3);
		Assert.Equal(3, play.lines.Count(l => l == "sound: KillSound"));
		string shown = play.Do("show");
		Assert.Contains("text: Level Up", shown);
		Assert.Contains("text: Multiplier Up", shown);
		Assert.Equal(4, shown.Count(c => c == 'E'));
		// A hit costs one HP and resets the multiplier to 1.
		Play.Hit(-1);
		Assert.Equal(1, game.multiplier);
		Assert.Equal(2, Player.Instance.HP);
		Assert.Contains("text: Multiplier Lost", play.Do("wait 1", "show"));
	}

	[Fact]
	public void AShieldCrashesTheShipBack() {
		Play play = new Play("Game");
		play.Do("wait 4");
		GameObject container = EnemyAt(OverMind.Instance.basicPewPrefab, 3, 1);
		play.Do("wait 0.5");
		// The enemy is approached from the cell its shield faces. The shield's world rotation
		// turns the right vector, and the result is rounded to a whole cell offset.
		Vector3 side = container.transform.Find("Shield").rotation * Vector3.right;
		play.Do("drag " + Play.Route(2, 2, 3 + Mathf.RoundToInt(side.x), 1 + Mathf.RoundToInt(side.y), 3, 1) + " 3,1", "wait 2");
		Assert.Contains("sound: ShieldBrokenSound", play.lines);
		// The shield bounces the ship off the enemy's cell, the enemy survives and nothing is
		// scored.
		Assert.NotEqual(Play.Cell(3, 1), Player.Instance.transform.position);
		Assert.True(container);
		Assert.Equal(0, GameManager.Instance.score);
	}

	[Fact]
	public void PowerUpsHealMultiplyShieldBombAndExpire() {
		Play play = new Play("Game");
		play.Do("wait 4");
		Play.Hit(-1);
		PowerUpAt(PowerUp.PowerupKind.heal, 2, 1);
		PowerUpAt(PowerUp.PowerupKind.scoreMultiplier, 2, 0);
		PowerUpAt(PowerUp.PowerupKind.invulnerable, 1, 0);
		PowerUpAt(PowerUp.PowerupKind.bomb, 1, 1);
		PowerUp untaken = PowerUpAt(PowerUp.PowerupKind.heal, 3, 3);
		play.Do("wait 0.5", "drag 2,2 2,1 2,0 1,0 1,1", "wait 3");
		Assert.Equal(3, Player.Instance.HP);
		Assert.Equal(2, GameManager.Instance.multiplier);
		Assert.Equal(4 * 100 + 3 * 5 * 2, GameManager.Instance.score);
		Assert.Equal(2, OverMind.Instance.currentLevel);
		Play.Hit(-1);
		// Heal brought HP from 2 back to 3. The invulnerable power-up makes this hit cost nothing.
		Assert.Equal(3, Player.Instance.HP);
		string shown = play.Do("wait 6", "show");
		// The untaken power-up is expected to have been destroyed after 6 s, so it converts to
		// false.
		Assert.False(untaken);
		Assert.Contains("text: Bomb", shown);
		Assert.Contains("text: Shield Down", shown);
		Assert.Equal(4, play.lines.Count(l => l == "sound: PowerUpSound"));
	}

	[Fact]
	public void UnsmashedEnemiesWarnThenExplodeHurtTheShipNearbyAndShakeTheCamera() {
		Play play = new Play("Game");
		play.Do("wait 4", "drag 2,2 1,2", "wait 1");
		Renderer ring = Grid.Instance.getCell(0, 2).transform.Find("activationRing").renderer;
		bool warned = false;
		Vector3 rest = Camera.main.transform.position;
		// Runs at most 60 * 25 = 1500 steps and stops at the first step that costs the ship HP.
		// rest keeps the camera position from the step before, which is the pose the shake must
		// return to.
		for (int i = 0; i < 60 * 25 && Player.Instance.HP == 3; i++) {
			rest = Camera.main.transform.position;
			Engine.Step();
			warned |= ring.enabled;
		}
		Assert.True(warned);
		Assert.Equal(2, Player.Instance.HP);
		Assert.Contains("sound: HitSound", play.lines);
		play.Do("wait 0.2");
		Assert.NotEqual(rest, Camera.main.transform.position);
		play.Do("wait 1");
		Assert.Equal(rest, Camera.main.transform.position);
		Assert.Null(Grid.Instance.getCell(0, 2).GetComponentInChildren<Enemy>());
	}

	[Fact]
	public void LaserRocketAreaAndBeamEnemiesActOnTheirColumnAndHurtTheShip() {
		string[] kinds = { "basicPewPrefab", "rocketLauncherPrefab", "aoeDamagePrefab", "lineBarrierPrefab" };
		int[][] cells = { new[] { 2, 0 }, new[] { 0, 0 }, new[] { 3, 2 }, new[] { 2, 3 } };
		for (int i = 0; i < kinds.Length; i++) {
			Play play = new Play("Game");
			play.Do("wait 4");
			// Reads the prefab field named in kinds through reflection, so one loop covers all
			// four enemy kinds.
			GameObject prefab = (GameObject)typeof(OverMind).GetField(kinds[i]).GetValue(OverMind.Instance);
			EnemyAt(prefab, cells[i][0], cells[i][1]);
			for (int frame = 0; frame < 60 * 20 && Player.Instance.HP == 3; frame++) {
				Engine.Step();
			}
			// The kind name is the failure message, showing which enemy never hurt the ship.
			Assert.True(Player.Instance.HP < 3, kinds[i]);
		}
	}

	[Fact]
	public void HpZeroFadesTheGridPlaysTheEndAndAfterTheAdShowsTheGameOverMenu() {
		Play play = new Play("Game");
		play.Do("wait 4");
		Play.Hit(-1);
		Play.Hit(-1);
		Play.Hit(-1);
		string ended = play.Do("wait 3", "show");
		Assert.Contains("Warning, Hull Critical", ended);
		// The end notes are expected to play in falling order, with note 4 before note 3.
		Assert.True(ended.IndexOf("sound: PlayerNote4") < ended.IndexOf("sound: PlayerNote3"));
		Assert.Contains("log: ad service stand-in: NoAdFound at Default", ended);
		Assert.Contains("button: Retry", ended);
		Assert.Equal(0, Grid.Instance.getCell(1, 1).renderer.material.color.a);
		Assert.Equal(0, Veil.Instance.renderer.material.color.a);
		Assert.StartsWith("open url: http://twitter.com/intent/tweet?text=", play.Do("click Tweet").Split('\n')[1]);
		play.Do("click Main menu", "wait 1");
		Assert.Equal("scene: MainMenu", play.lines.Last(l => l.StartsWith("scene:")));
		play = new Play("Game");
		play.Do("wait 4");
		// A single hit of -3 takes all three HP at once. Retry reloads Game, so two Game scene
		// loads are counted.
		Play.Hit(-3);
		play.Do("wait 3", "click Retry");
		Assert.Equal(2, play.lines.Count(l => l == "scene: Game"));
	}
}
