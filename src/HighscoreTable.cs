/*
 * Posts local high scores to a remote leaderboard and displays it. On start it reads the stored
 * nickname, the high score and any pending new score, then does one of three things. It resubmits
 * a pending score, prompts for a nickname to submit a new score with, or just fetches the table. A
 * submission saves the score locally, encrypts a small JSON body with TripleDES, and posts it
 * together with the IV. Success clears the pending score, and the leaderboard is fetched again
 * either way. The on-screen keyboard's result is checked and cleaned in Update.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

public class HighscoreTable : MonoBehaviour
{
	public TextMesh table;
	private Camera camera;
	private Vector3 inputGUImin;
	private Vector3 inputGUImax;
	private TouchScreenKeyboard keyboard;
	
	public string gameId = String.Empty;
	public string secretString = String.Empty;
	public bool askForUsername = false;
	
	public TextMesh inputTextMesh;
	public TextMesh highscoreTextMesh;
	
	private int currentHighscore;
	private int newHighscore;
	private string currentNickname;
	private string newNickname = String.Empty;
	private string lastIV = String.Empty;
	private string noConnectionTable = "\n\nSorry, server does not respond.\n Slider will try again later.\n Thanks for playing!";
	
	public string serverURL = "http://leaderboards.brividor.com";

	private static HighscoreTable sInstance = null;
	
	public static HighscoreTable Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = FindObjectOfType(typeof(HighscoreTable)) as HighscoreTable;
			}
			if (sInstance == null)
			{
				GameObject g = new GameObject("HighscoreTable");
				sInstance = g.AddComponent(typeof(HighscoreTable)) as HighscoreTable;
			}
			return sInstance;
		}
	}

	// Use this for initialization
	private void Start ()
	{
		currentNickname = PlayerPrefs.GetString("Nickname", String.Empty);
		currentHighscore = PlayerPrefs.GetInt("Highscore", 1000);
		newHighscore = PlayerPrefs.GetInt("NewHighscore", 0);
		
		camera = Camera.main;
		
		GameObject MenuManagerObj = GameObject.Find("MenuManager");
		
		// Resubmission takes priority. Any other positive pending score switches to view 2 to
		// collect a nickname. With nothing pending, only the leaderboard is loaded.
		if (RetrySubmitRequired())
		{
			SubmitScore(currentNickname, newHighscore);
		}
		else if (SubmitNewHighscoreRequired())
		{
			if (currentNickname == String.Empty)
			{
				ChangeNickname();
				Instance.askForUsername = true;
			}
			
			newNickname = currentNickname;
			inputTextMesh.text = currentNickname;
            highscoreTextMesh.text = newHighscore.ToString("D7");
			MenuManagerObj.SendMessage("Message_ChangeToView", 2);	
		}
		else
		{
			RetrieveLeaderboards();
		}
	}
	
	public void ChangeNickname()
	{
		keyboard = TouchScreenKeyboard.Open(newNickname, TouchScreenKeyboardType.Default, false, false, false, false, "Enter your name!");
	}
	
	private bool RetrySubmitRequired()
	{
		// NewHighscore goes back to 0 only after a successful submit. Its matching the stored high
		// score is taken to mean an earlier submission never got through. With the defaults of 0
		// and 1000 this is false.
		return (newHighscore == currentHighscore);
	}
	
	private bool SubmitNewHighscoreRequired()
	{
		return (newHighscore > 0);
	}
	
	private void RetrieveLeaderboards()
	{
		string url = serverURL + "/games/leaderboard/" + gameId;
		Debug.Log(url);
		WWW www = new WWW(url);
		StartCoroutine(WaitForLeaderboardsResponse(www));
	}
	
	private IEnumerator WaitForLeaderboardsResponse(WWW www)
	{
		table.text = "\n\nRetrieving highscores...";
		
		yield return(www);
		
		if (www.error == null)
		{
			FormatLeaderboard(www.text);
		}
		else
		{
			Debug.Log("WWW Error: " + www.error);
			table.text = noConnectionTable;
		}
	}
	
	private void FormatLeaderboard(string scores)
	{
		Debug.Log(scores);

		// Entries are separated by ';' and fields by ','. Empty entries are skipped, at most 10
		// are shown, and the rest are padded. For example, "ann,500;bob,400;" gives "ann - 500"
		// and "bob - 400", followed by eight "Noone 1000" lines.
		string[] entries = scores.Split(';');

		if (entries.Length < 1)
		{
			return;
		}
		
		table.text = string.Empty;
		int nEntries = 0;
		
		foreach (string entry in entries)
		{
			if (nEntries == 10)
			{
				break;
			}
			
			if (entry.Length == 0)
			{
				continue;
			}
			nEntries++;
			string[] values = entry.Split(',');
			table.text += values[0] + " - " + values[1] + "\n";
		}
		
		for (int i = nEntries; i < 10; i++)
		{
			table.text += "Noone 1000\n";
		}
	}
	
	public void SubmitScore()
	{
		if (NicknameIsValid())
		{
			SubmitScore(newNickname, newHighscore);
		}
		else
		{
			ChangeNickname();
		}
	}
	
	public void SubmitScore(string nickname, int score)
	{
		UpdateLocalHighscore(nickname, score);
		
		// Backslashes are escaped before quotes, so that the backslashes added for the quotes are
		// not escaped a second time.
		string json = "{\"nickname\": \"" + nickname.Replace("\\", "\\\\").Replace("\"", "\\\"") +"\", \"score\": " + score + " }";
		string encryptedString = Encrypt(json, secretString, false);
		string url = serverURL + "/score/submit/" + gameId;

		WWWForm form = new WWWForm();
		form.AddField("score", encryptedString);
		// The IV comes from lastIV, which Encrypt sets as a side effect. Encrypt must therefore
		// run before this field is added.
		form.AddField("iv", lastIV);
		WWW www = new WWW(url, form);
		StartCoroutine(WaitForSubmitScoreResponse(www));
	}
	
	private void UpdateLocalHighscore(string nickname, int score)
	{
		PlayerPrefs.SetString("Nickname", nickname);
		PlayerPrefs.SetInt("Highscore", score);
	}
	
	private IEnumerator WaitForSubmitScoreResponse(WWW www)
	{
		table.text = "\n\nRetrieving highscores...";
		
		yield return(www);
		
		if (www.error == null)
		{
			// Clearing NewHighscore stops the next Start from resubmitting.
			PlayerPrefs.SetInt("NewHighscore", 0);
		}
		else
		{
			Debug.Log("WWW Error: " + www.error);
			table.text = noConnectionTable;
		}
		
		// Refetching replaces any error text with "Retrieving highscores..." straight away.
		RetrieveLeaderboards();
	}
	
	public string Encrypt(string toEncrypt, string key, bool useHashing) {
        byte[] keyArray;
        byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);

        // Without hashing, the key string's UTF-8 bytes are used directly as the TripleDES key.
        // The string must then encode to a key length TripleDES accepts, 16 or 24 bytes. With
        // hashing, the 16-byte MD5 digest of the key is used instead.
        if (useHashing) {
            MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
            keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
        }
        else
            keyArray = UTF8Encoding.UTF8.GetBytes(key);

        TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
        tdes.Key = keyArray;
        // The provider creates its own IV. It is kept in Base64, so the server has it for
        // decrypting the CBC-mode ciphertext.
        lastIV = Convert.ToBase64String(tdes.IV);

        ICryptoTransform cTransform = tdes.CreateEncryptor();

        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        return Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }
	
	void Update()
	{
		// This runs only once the keyboard is finished with a name that differs from the stored
		// one. An invalid name reopens the keyboard, and a valid one is cleaned and becomes the
		// name to submit.
		if (NewNickname() && keyboard != null && keyboard.done)
		{
			if (NicknameIsValid())
			{
				inputTextMesh.text = CleanNickname(keyboard.text);
				newNickname = inputTextMesh.text;
			}
			else
			{
				ChangeNickname();
			}
		}
	}
	
	private bool NewNickname()
	{
		// A name counts as new when none is stored yet, or when the keyboard text differs from the
		// stored nickname.
		return (currentNickname == String.Empty || (keyboard != null && currentNickname != keyboard.text));
	}
	
	private bool NicknameIsValid()
	{
		string nick;
		if (NewNickname())
		{
			nick = keyboard.text.Trim();
		}
		else
		{
			nick = newNickname;
		}
		
		return (nick.Length > 0);
	}
	
	private string CleanNickname(string nick)
	{
		nick = nick.Trim();
		// Commas and semicolons are the leaderboard separators, and angle brackets are also
		// removed. Each becomes a space, and the result is cut to 20 characters, so "  Al;ex "
		// becomes "Al ex".
		nick = Regex.Replace(nick, "[,;<>]", " ");
		if (nick.Length > 20)
		{
			nick = nick.Substring(0, 20);
		}
		return nick;
	}
}
