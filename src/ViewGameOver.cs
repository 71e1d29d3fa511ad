/*
 * The game-over view reacts to the final score. A new high score hides the retry and main-menu
 * buttons and, after 3 s, fades to the online scores scene. A worse score fades out and shows an
 * ad.
 */
using UnityEngine;

public class ViewGameOver : View
{
	public GameObject retryButton;
	public GameObject mainMenuButton;
	
    void OnEnable()
    {
        GameManager.onNewHighScore += HandleonNewHighScore;
		GameManager.onWorseScore += HandleonWorseScore;
    }

    void OnDisable()
    {
        GameManager.onNewHighScore -= HandleonNewHighScore;
		GameManager.onWorseScore -= HandleonWorseScore;
    }

    void HandleonNewHighScore()
    {
		retryButton.SetActive(false);
		mainMenuButton.SetActive(false);
		Invoke("LoadHighscoreScene", 3.0f);
    }
	
	void LoadHighscoreScene()
	{
		Veil.Instance.FadeOutToScene("OnlineScores");
	}
	
	void HandleonWorseScore()
	{
		ShowAds();
	}
	
	void ShowAds()
	{
		Veil.Instance.FadeOut();
		GameObject interstitials = GameObject.Find("Interstitials");
		// The empty scene name makes Interstitials fade back into the current scene instead of
		// loading another one.
		interstitials.SendMessage("LaunchAds", (""));
	}
	
	protected override void DoInitializeView() {}
	
	protected override void DoDismissView() {}
}
