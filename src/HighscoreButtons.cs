/*
 * The buttons on the highscore screen. They can return to the main menu, submit the pending score
 * under the chosen nickname, or reopen the keyboard to change the nickname.
 */
using UnityEngine;

public class HighscoreButtons : Buttons
{
	public enum actions { None, BackToMainMenu, SubmitHighscore, ChangeNickname };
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
			case actions.BackToMainMenu:
				Veil.Instance.FadeOutToScene("MainMenu");
				break;
			case actions.SubmitHighscore:
				// The flag is cleared before submitting. The screen then switches to view 1, which
				// is Views[0].
				HighscoreTable.Instance.askForUsername = false;
				HighscoreTable.Instance.SubmitScore();
				menuManager.SendMessage("Message_ChangeToView", 1);
				break;
			case actions.ChangeNickname:
				HighscoreTable.Instance.ChangeNickname();
				break;
		}
	}
	
	private void ShowAds()
	{
		// This fades out, then asks the Interstitials object to show an ad and load MainMenu once
		// the ad closes.
		Veil.Instance.FadeOut();
		GameObject interstitials = GameObject.Find("Interstitials");
		interstitials.SendMessage("LaunchAds", "MainMenu");
	}
}
