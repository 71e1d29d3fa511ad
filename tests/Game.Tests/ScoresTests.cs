/*
 * Runs a local LeaderboardServer on a free port and checks that a new highscore is submitted,
 * shown in the online table and saved to prefs. It also checks that a failed submit is kept and
 * sent on the next visit.
 */
using System;
using System.IO;
using System.Linq;
using LeaderboardServer;
using UnityEngine;
using Xunit;

public class ScoresTests {
	const string Secret = "local-leaderboard-secret";

	/// <summary>
	/// Sets the leaderboard address, secret and game name in the environment before any Play is
	/// created.
	/// </summary>
	static void PointAt(int port) {
		Environment.SetEnvironmentVariable("LEADERBOARD_URL", "http://127.0.0.1:" + port);
		Environment.SetEnvironmentVariable("LEADERBOARD_SECRET", Secret);
		Environment.SetEnvironmentVariable("LEADERBOARD_GAME", "test");
	}

	[Fact]
	public void ANewHighscoreIsSubmittedToTheLeaderboardAndComesBackInTheTable() {
		int port = Play.FreePort();
		Server server = new Server(port, Secret);
		server.Start();
		PointAt(port);
		try {
			// Prefs values carry a type prefix; a stored highscore of 2 lets the wave's score of
			// 30 beat it.
			Play play = new Play("Game", "{\"Highscore\":\"i:2\"}");
			Assert.Contains("text: New highscore!", play.Do("wait 4", Play.WaveRoute, "wait 3", "show"));
			Play.Hit(-3);
			play.Do("wait 5");
			Assert.Contains("scene: OnlineScores", play.lines);
			Assert.Contains("keyboard: Enter your name!", play.lines);
			Assert.Contains("text: 0000030", play.Do("show"));
			// A blank name is refused and the name prompt stays.
			Assert.Contains("keyboard: Enter your name!", play.Do("type  "));
			string table = play.Do("type Ann", "click Submit", "show");
			// Ann's 30 heads the table, followed by nine Noone entries of 1000.
			Assert.Contains("text: Ann - 30 | " + string.Concat(Enumerable.Repeat("Noone 1000 | ", 9)), table);
			Assert.Contains("\"Highscore\":\"i:30\"", File.ReadAllText(play.prefs));
			play.Do("click Back", "wait 2");
			Assert.Contains("text: Ann - 0000030", play.Do("show"));
		} finally {
			server.Stop();
		}
	}

	[Fact]
	public void AFailedSubmitSaysTheServerDoesNotRespondAndIsRetriedNextVisit() {
		int port = Play.FreePort();
		PointAt(port);
		// Nothing listens on this port yet, so the submit fails.
		Play play = new Play("OnlineScores", "{\"NewHighscore\":\"i:3000\",\"Nickname\":\"s:Ann\",\"Highscore\":\"i:2500\"}");
		string failed = play.Do("wait 1", "click Submit", "show");
		Assert.Contains("Sorry, server does not respond.", failed);
		Server server = new Server(port, Secret);
		server.Start();
		try {
			// Reusing the prefs file keeps the pending NewHighscore, which is sent on load and
			// then reset to 0.
			play = new Play("OnlineScores", null, play.prefs);
			Assert.Contains("text: Ann - 3000 | ", play.Do("wait 1", "show"));
			Assert.Contains("\"NewHighscore\":\"i:0\"", File.ReadAllText(play.prefs));
		} finally {
			server.Stop();
		}
	}
}
