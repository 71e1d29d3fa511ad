// The start: does the engine's part for the game. Registers the scenes, loads the first (Splash or
// the one named), then reads commands, one a line, from standard input or a file, runs frames only
// while a command asks for time, and prints what a player would see and hear.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public static class Program {
	public static void Main(string[] args) {
		// When GAME_SEED is set, it seeds Unity's random generator before any scene is registered
		// or loaded, so every random draw the scenes make follows from that seed; a value that is
		// not an integer makes int.Parse throw and ends the program.
		string seed = Environment.GetEnvironmentVariable("GAME_SEED");
		if (seed != null) {
			Random.seed = int.Parse(seed);
		}
		Scenes.Register();
		Engine.LoadLevel(args.Length > 0 ? args[0] : "Splash");
		// A second argument names a file of commands, read in place of standard input; the scene
		// argument must then come first, since the file is args[1].
		TextReader input = args.Length > 1 ? File.OpenText(args[1]) : System.Console.In;
		string line;
		// Engine.quit is checked before each read, so reading stops at end of input or at the
		// first line after the flag is set.
		while (!Engine.quit && (line = input.ReadLine()) != null) {
			Shell.Execute(line);
		}
	}
}

public static class Shell {
	public static void Execute(string line) {
		// Splitting at the first space only keeps everything after the command whole in rest, so
		// "type A B" types "A B"; a blank line gives words[0] == "" and falls to the empty case.
		string[] words = line.Trim().Split(new[] { ' ' }, 2);
		string rest = words.Length > 1 ? words[1].Trim() : "";
		// Each command is echoed with "> " before whatever it prints, so the transcript shows
		// which output came from which command.
		Engine.Output("> " + line.Trim());
		try {
			switch (words[0]) {
				// Seconds are parsed with the invariant culture, so "0.5" reads the same under any
				// locale.
				case "wait": Engine.Run(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
				case "click": Click(rest); break;
				case "drag": Drag(rest.Split(' ')); break;
				// The key name must match a KeyCode member exactly, since Enum.Parse is
				// case-sensitive here; a tenth of a second of frames runs after the press.
				case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest)); Engine.Run(0.1f); break;
				case "type": Type(rest); break;
				case "show": Show(); break;
				case "quit": Engine.quit = true; break;
				case "": break;
				default: Engine.Output("host: unknown command " + words[0]); break;
			}
		} catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) {
			Engine.Output("host: cannot " + line.Trim() + " (" + e.Message + ")");
		}
	}

	/// <summary>
	/// Aims at the collider's centre in world space when there is one, otherwise at the object's
	/// position; Camera.main needs a camera tagged MainCamera in the scene.
	/// </summary>
	static Vector3 ScreenPoint(GameObject go) {
		Collider c = go.GetComponent<Collider>();
		Vector3 world = c != null ? c.transform.TransformPoint(c.center) : go.transform.position;
		return Camera.main.WorldToScreenPoint(world);
	}

	/// <summary>
	/// Sets the mouse state once, then steps the engine the given number of times, so that state
	/// holds across all those steps.
	/// </summary>
	static void Press(Vector3 point, bool pressed, int frames) {
		Engine.SetMouse(point, pressed);
		for (int i = 0; i < frames; i++) {
			Engine.Step();
		}
	}

	// Presses and releases the mouse on the named object (a shown button first), then lets half a
	// second pass so the button's animation and action run.
	static void Click(string name) {
		// OrderByDescending is stable, so among objects that tie on having an enabled collider,
		// the first in Engine.Live() order wins.
		GameObject target = Engine.Live().Where(g => g.name == name && g.activeInHierarchy)
			.OrderByDescending(g => g.GetComponent<Collider>() != null && g.GetComponent<Collider>().enabled).FirstOrDefault();
		if (target == null) {
			Engine.Output("host: no object named " + name);
			return;
		}
		Vector3 point = ScreenPoint(target);
		// One step pressed, then one released at the same point, gives a down edge and an up edge
		// on consecutive frames.
		Press(point, true, 1);
		Press(point, false, 1);
		Engine.Run(0.5f);
	}

	// Presses on the first grid cell, moves through the others a few frames each, and releases.
	static void Drag(string[] cells) {
		Vector3 point = Vector3.zero;
		foreach (string cell in cells) {
			// Each cell is "x,y": xy[0] is the column and xy[1] the row passed to getCell. An
			// empty argument still gives one cell, "", which fails in int.Parse and is reported.
			int[] xy = cell.Split(',').Select(int.Parse).ToArray();
			point = ScreenPoint(Grid.Instance.getCell(xy[0], xy[1]));
			// The button stays down for three steps at each cell; after the loop it is released at
			// the last cell.
			Press(point, true, 3);
		}
		Press(point, false, 1);
	}

	/// <summary>
	/// Fills the open keyboard's text and marks it done, then steps once so the game can read it;
	/// with no keyboard open nothing changes.
	/// </summary>
	static void Type(string text) {
		if (Engine.keyboard == null) {
			Engine.Output("host: no keyboard is open");
			return;
		}
		Engine.keyboard.text = text;
		Engine.keyboard.done = true;
		Engine.Step();
	}

	static bool Visible(GameObject go) {
		Renderer r = go.GetComponent<Renderer>();
		// An active object counts as visible when it has no renderer, or its renderer is enabled
		// and its material either has no _Color or a colour with alpha above 0.01, so faded-out
		// objects drop out of show.
		return go.activeInHierarchy && (r == null || r.enabled && (!r.material.HasColor("_Color") || r.material.color.a > 0.01f));
	}

	static void Show() {
		Engine.Output("scene: " + Application.loadedLevelName);
		foreach (GameObject go in Engine.Live().Where(Visible)) {
			TextMesh text = go.GetComponent<TextMesh>();
			if (go.GetComponent<Buttons>() != null) {
				Engine.Output("button: " + go.name);
			} else if (text != null && text.text.Length > 0 && (go.transform.parent == null || go.transform.parent.name != "Letter")) {
				Engine.Output("text: " + text.text.Replace("\n", " | "));
			}
		}
		GameManager manager = Object.FindObjectOfType(typeof(GameManager)) as GameManager;
		// The status line appears only in scenes with a GameManager, and Player.Instance and
		// OverMind.Instance are read only then.
		if (manager != null) {
			Engine.Output("score " + manager.score + " highscore " + manager.highscore + " multiplier " + manager.multiplier + " combo " + manager.combo
				+ " hp " + Player.Instance.HP + " level " + OverMind.Instance.currentLevel);
		}
		Grid grid = Object.FindObjectOfType(typeof(Grid)) as Grid;
		// The grid is drawn only once centralCell is set and every cell exists as a Cell child; a
		// 5x5 grid needs 25 such children, so a half-built grid prints nothing.
		if (grid == null || grid.centralCell == null || grid.transform.Cast<Transform>().Count(t => t.GetComponent<Cell>() != null) < grid.width * grid.height) {
			return;
		}
		Player player = Object.FindObjectOfType(typeof(Player)) as Player;
		// Rows run from y = height - 1 down to 0 so the top row prints first, with single spaces
		// between the cells of a row.
		for (int y = grid.height - 1; y >= 0; y--) {
			StringBuilder row = new StringBuilder();
			for (int x = 0; x < grid.width; x++) {
				row.Append(Mark(grid.getCell(x, y), player)).Append(x < grid.width - 1 ? " " : "");
			}
			Engine.Output(row.ToString());
		}
	}

	/// <summary>
	/// The player wins when its renderer is shown and it stands within 0.5 of the cell's centre.
	/// Otherwise the first child matching any case decides: E for an enemy in it, + for a power-up,
	/// its letter's first character, or ? while the letter is hidden; an empty cell gives '.'.
	/// </summary>
	static char Mark(GameObject cell, Player player) {
		if (player != null && player.renderer.enabled && (player.transform.position - cell.transform.position).magnitude < 0.5f) {
			return 'P';
		}
		foreach (Transform child in cell.transform) {
			if (child.GetComponentInChildren<Enemy>() != null) {
				return 'E';
			}
			if (child.GetComponent<PowerUp>() != null) {
				return '+';
			}
			TextMesh letter = child.GetComponentInChildren<TextMesh>();
			if (letter != null) {
				return letter.renderer.enabled ? letter.text[0] : '?';
			}
		}
		return '.';
	}
}
