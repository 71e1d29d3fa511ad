/*
 * The main-menu buttons: start the game, open the online scores scene, or go back to the main
 * menu.
 */
using UnityEngine;

public class MainMenuButtons : Buttons 
{
	public enum actions { None, Engage, OnlineRecords, BackToMainMenu };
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
			case actions.Engage:
				// The view changes to Views[1] just before the Game scene is loaded.
				menuManager.SendMessage("Message_ChangeToView", 2);
				Application.LoadLevel("Game");
				break;
			case actions.OnlineRecords:
				Application.LoadLevel("OnlineScores");
				break;
			case actions.BackToMainMenu:
				Application.LoadLevel("MainMenu");
				break;
		}
	}
}
