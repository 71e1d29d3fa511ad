/*
 * The end-of-game buttons. Retry loads the Game scene, and Tweet opens a tweet-composer URL
 * holding a fixed message.
 */
using UnityEngine;

public class EndingMenuButtons : Buttons
{
	public enum actions { None, Retry, Tweet};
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
		switch(chosenAction)
		{
			case actions.Retry:
				Application.LoadLevel("Game");
				break;
			case actions.Tweet:
				TweetScore();
				break;
		}
	}
	
	private void TweetScore()
	{
		string twitterUrl = "http://twitter.com/intent/tweet";
		// The message is URL-escaped so that its spaces and punctuation survive as a query
		// parameter.
		Application.OpenURL(twitterUrl + "?text=" + WWW.EscapeURL("I'm enjoying Slider, by @BriviDor!"));
	}
}
