/*
 * Waits half a second after start, then loads the Game scene.
 */
using UnityEngine;

public class LoadGame : MonoBehaviour {
	void Start () {
		Invoke("Load", 0.5f);
	}
	
	void Load () {
		Application.LoadLevel("Game");
	}
}
