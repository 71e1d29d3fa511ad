/*
 * The pause-menu buttons: Resume returns to view 1 and resumes the game, Retry reloads the current
 * scene and Exit loads the main menu.
 */
using UnityEngine;

public class PauseMenuButtons : Buttons
{
	public enum actions { None, Resume, Retry, Exit };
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
			case actions.Resume:
				Resume();
				break;
			
			case actions.Retry:
				// Time.timeScale is global and lasts across scene loads, so it is reset to 1
				// before loading.
				Time.timeScale = 1;
				Application.LoadLevel(Application.loadedLevelName);
				break;
			
			case actions.Exit:
				Time.timeScale = 1;
				Application.LoadLevel("MainMenu");
				break;
		}
	}
	
	private void Resume()
	{
		menuManager.SendMessage("Message_ChangeToView", 1);
		GameManager.Instance.ResumeGame();	
	}
}
