/*
 * The in-game buttons: Pause, Retry (reload the current scene) and Quit (go to the main menu).
 * While the component is enabled, the Escape key pauses inside the Game scene and quits the
 * application in any other scene.
 */
using UnityEngine;

public class GameViewButtons : Buttons
{
	public enum actions { None, Pause, Retry, Quit };
    public actions chosenAction = actions.None;
	
	void Start()
	{
		if (chosenAction != actions.None)
		{
			passive = false;
		}
	}
	
	public override void DoPerformAction()
	{
		switch (chosenAction)
		{
			case actions.Pause:
				Pause();
				break;
			
			case actions.Retry:
				Application.LoadLevel(Application.loadedLevelName);
				break;
			
			case actions.Quit:
				Application.LoadLevel("MainMenu");
				break;
		}
	}
	
	private void Pause()
	{
		// MenuManager switches to 1-based view 2, which is Views[1], before the game is paused.
		menuManager.SendMessage("Message_ChangeToView", 2);
		GameManager.Instance.PauseGame();	
	}
	
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (Application.loadedLevelName == "Game")
			{
				Pause();
			}
			else
			{
				Application.Quit();
			}
		}
	}
}
