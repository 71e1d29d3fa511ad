/*
 * Plays the splash, loading, menu and game scenes through Play and checks the scene changes,
 * sounds, text and buttons each one produces, including a pause that freezes both time and music.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ScenesTests {
	[Fact]
	public void SplashLeadsToTheMainMenuWithItsHighscoreLine() {
		Play play = new Play("Splash");
		play.Do("wait 2.5");
		Assert.Contains("sound: SplashSound", play.lines);
		Assert.Contains("scene: MainMenu", play.lines);
		// With empty prefs the menu shows a highscore of 1000, zero-padded to seven digits.
		Assert.Contains("text: Beat this! - 0001000", play.Do("show"));
	}

	[Fact]
	public void LoadingLeadsToTheGame() {
		Play play = new Play("Loading");
		// The switch to Game must come between 0.4 and 0.6 seconds.
		play.Do("wait 0.4");
		Assert.DoesNotContain("scene: Game", play.lines);
		play.Do("wait 0.2");
		Assert.Contains("scene: Game", play.lines);
	}

	[Fact]
	public void TitleRevealsItsLettersColumnByColumnAndTheShipSmashesThem() {
		Play play = new Play("MainMenu");
		// Rows print as space-separated cells; at four seconds only P is revealed and the other
		// letters still show as ?.
		Assert.Contains(". P ? ? ? . .", play.Do("wait 4", "show"));
		string revealed = play.Do("wait 2", "show");
		Assert.Contains(". P L A Y . .", revealed);
		Assert.True(revealed.IndexOf("sound: PlayerNote1") < revealed.IndexOf("sound: PlayerNote4"));
		// Dragging the ship through 1,2 to 2,2 must print exactly two KillSound lines.
		string smashed = play.Do("drag 1,1 1,2 2,2", "wait 1", "show");
		Assert.Equal(2, smashed.Split('\n').Count(l => l == "sound: KillSound"));
		Assert.Contains(". . P A Y . .", smashed);
	}

	[Fact]
	public void PlayAndRecordsButtonsLoadTheirScenes() {
		Play play = new Play("MainMenu");
		play.Do("wait 1", "click Play", "wait 4");
		Assert.Contains("scene: Game", play.lines);
		// Starting play places the player on the grid's central cell.
		Assert.Equal(Grid.Instance.centralCell.transform.position, Player.Instance.transform.position);
		play = new Play("MainMenu");
		play.Do("wait 1", "click Records");
		Assert.Contains("scene: OnlineScores", play.lines);
	}

	[Fact]
	public void PauseFreezesPlayAndMusicUntilResumed() {
		Play play = new Play("Game");
		play.Do("wait 5", "key Escape");
		AudioSource music = Play.Find<AudioManager>().audio;
		Assert.Equal(0, Time.timeScale);
		Assert.False(music.isPlaying);
		// With timeScale 0, a two-second wait must leave both the game clock and the music
		// position unchanged.
		float musicTime = music.time, time = Time.time;
		string paused = play.Do("wait 2", "show");
		Assert.Equal(time, Time.time);
		Assert.Equal(musicTime, music.time);
		Assert.Contains("button: Resume", paused);
		Assert.DoesNotContain("button: Pause", paused);
		play.Do("click Resume");
		Assert.Equal(1, Time.timeScale);
		Assert.True(music.isPlaying);
		Assert.Contains("button: Pause", play.Do("show"));
	}

	[Fact]
	public void PauseAndHudButtonsRestartOrLeaveTheGame() {
		Play play = new Play("Game");
		play.Do("wait 5", "click Pause", "click Retry");
		// Retry reloads Game, so its scene line appears a second time, and time runs again.
		Assert.Equal(2, play.lines.Count(l => l == "scene: Game"));
		Assert.Equal(1, Time.timeScale);
		play.Do("wait 5", "click Restart");
		Assert.Equal(3, play.lines.Count(l => l == "scene: Game"));
		play.Do("wait 5", "key Escape", "click Exit");
		// The latest scene line shows where Exit led.
		Assert.Equal("scene: MainMenu", play.lines.Last(l => l.StartsWith("scene:")));
		play.Do("wait 1", "click Play", "wait 5", "click Quit");
		Assert.Equal("scene: MainMenu", play.lines.Last(l => l.StartsWith("scene:")));
	}
}
