/*
 * The main-menu view. It shows the stored best score and enables the slide-to-play control while
 * it is on screen.
 */
using UnityEngine;

public class ViewMainMenu : View
{
	public GameObject slideToPlay;
	public TextMesh highscore;
	
	protected override void DoInitializeView()
	{
        Debug.Log(PlayerPrefs.GetInt("Highscore").ToString("D7"));
        // The defaults apply when nothing is stored yet. The score is zero-padded to seven digits,
        // so 1000 shows as "0001000".
        highscore.text = PlayerPrefs.GetString("Nickname", "Beat this!") + " - " +
			PlayerPrefs.GetInt("Highscore", 1000).ToString("D7");

		slideToPlay.SetActive(true);
		slideToPlay.SendMessage("Go");
	}
	 
	protected override void DoDismissView()
	{
		slideToPlay.SetActive(false);
	}
}
