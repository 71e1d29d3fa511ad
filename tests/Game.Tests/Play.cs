// Plays the host's scenes as the start program does, from its commands, and keeps what they print.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives one scene for a test as the start program would: the constructor points prefs at a JSON
/// file, sends Engine output into lines, resets shared engine statics and loads the scene, and Do
/// runs shell commands and returns what they printed. Because that state is static, each new Play
/// replaces the last one's setup, so tests cannot run in parallel.
/// </summary>
public class Play {
	public readonly List<string> lines = new List<string>();
	public readonly string prefs;

	public Play(string scene, string prefsJson = "{}", string prefsPath = null) {
		// Without a path, a fresh temp file gets prefsJson; with one, the existing file is reused
		// unchanged, so a second Play sees what the first one saved.
		prefs = prefsPath ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
		if (prefsPath == null) {
			File.WriteAllText(prefs, prefsJson);
		}
		Environment.SetEnvironmentVariable("GAME_PREFS", prefs);
		Engine.Output = lines.Add;
		Engine.quit = false;
		Engine.keyboard = null;
		Time.timeScale = 1;
		// The fixed seed makes enemy placement repeatable, which WaveRoute depends on.
		Random.seed = 1;
		Scenes.Register();
		Engine.LoadLevel(scene);
	}

	public string Do(params string[] commands) {
		// Only lines added after this index belong to these commands.
		int start = lines.Count;
		foreach (string command in commands) {
			Shell.Execute(command);
		}
		return string.Join("\n", lines.Skip(start));
	}

	public string All { get { return string.Join("\n", lines); } }

	public static T Find<T>() where T : class { return Object.FindObjectOfType(typeof(T)) as T; }

	public static Vector3 Cell(int x, int y) { return Grid.Instance.getCell(x, y).transform.position; }

	public static void Hit(int hp) { Player.Instance.Message_NewEffect(new EffectEntity { lifeModifier = hp }); }

	public static int FreePort() {
		// Port 0 lets the OS pick an unused loopback port, which is then released so a server can
		// bind it.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	// A route of free cells (no enemy, none avoided) between two cells, as drag takes it.
	public static string Route(int fromX, int fromY, int toX, int toY, int avoidX, int avoidY) {
		// Breadth-first search with cells keyed as x*100+y, so 2,3 is 203 with neighbours 303,
		// 103, 204 and 202; keys only stay distinct while the grid is under 100 cells high.
		Dictionary<int, int> previous = new Dictionary<int, int> { { fromX * 100 + fromY, -1 } };
		Queue<int> queue = new Queue<int>(new[] { fromX * 100 + fromY });
		while (queue.Count > 0) {
			int at = queue.Dequeue();
			foreach (int next in new[] { at + 100, at - 100, at + 1, at - 1 }) {
				int x = next / 100, y = next % 100;
				if (x < 0 || y < 0 || x >= Grid.Instance.width || y >= Grid.Instance.height || previous.ContainsKey(next) || x == avoidX && y == avoidY
					|| Grid.Instance.getCell(x, y).GetComponentInChildren<Enemy>() != null) {
					continue;
				}
				previous[next] = at;
				queue.Enqueue(next);
			}
		}
		List<string> route = new List<string>();
		// Walks back from the target to the start's -1 marker; an unreachable target throws
		// KeyNotFoundException.
		for (int at = toX * 100 + toY; at != -1; at = previous[at]) {
			route.Insert(0, at / 100 + "," + at % 100);
		}
		return string.Join(" ", route);
	}

	// Seed 1 puts the ship on 2,2 and the first wave on 2,4, 0,2 and 4,2; this route smashes all three.
	public const string WaveRoute = "drag 2,2 3,2 4,2 4,3 4,4 3,4 2,4 1,4 0,4 0,3 0,2";
}
