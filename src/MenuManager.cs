/*
 * Drives the menu views and the clicks on buttons. Update raycasts each press against the Menu
 * layer and sends Message_ClickDown to the button hit. It sends Message_ClickUp when the press is
 * released, and allows the next click once the press is released and 0.5 s of real time has
 * passed. View changes send Message_ViewOut to the current view and, one frame later,
 * Message_ViewIn to the new one. Game over switches to view 3 after a one-second delay.
 */
using UnityEngine;
using System.Collections;
 
public class MenuManager : MonoBehaviour
{
	private GameObject buttonHitted;
	private int menuLayer;
	private float lastTimeStamp;
	
	public GameObject[] Views;
	
	private int currentView = 0;
	
	private float clicksDelay = 0.5f;
	private bool clickable = true;
	
	private void Awake()
	{
		lastTimeStamp = Time.realtimeSinceStartup;
		// The layer index is turned into a bitmask for the raycast.
		menuLayer = 1 << LayerMask.NameToLayer("Menu");
	}
	
	private void Start()
	{
		// A value of -1 is SleepTimeout.NeverSleep, so the screen does not dim while the menus are
		// shown.
		Screen.sleepTimeout = -1;
		
		if (currentView < Views.Length)
		{
			Views[currentView].SendMessage("Message_ViewIn");
		}
	}
	
	private void OnEnable()
	{
		GameManager.onGameOver += onGameOver;
	}
	
	private void OnDisable()
	{
		GameManager.onGameOver -= onGameOver;
	}
	
	private void Update()
	{
		if (clickable)
		{
			if (Input.GetButtonDown("Fire1"))
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				
				if (Physics.Raycast(ray, out hit, float.PositiveInfinity, menuLayer))
				{
					hit.collider.gameObject.SendMessage("Message_ClickDown");
					buttonHitted = hit.collider.gameObject;
					clickable = false;
					lastTimeStamp = Time.realtimeSinceStartup;
				}
			}
		}
		else
		{
			if (Input.GetButtonUp("Fire1") && buttonHitted != null)
			{
				buttonHitted.SendMessage("Message_ClickUp");
				buttonHitted = null;
			}
			
			// The time is measured from the press and in real time, so a quick tap still waits out
			// the 0.5 s, even while the game is paused.
			if (buttonHitted == null && Time.realtimeSinceStartup - lastTimeStamp > clicksDelay)
			{
				clickable = true;
			}
		}
	}
	
	public void Message_ChangeToView(int newView)
	{
		StartCoroutine(ChangeToView(newView));
	}
	
	private void onGameOver()
	{
		Invoke("ShowGameOver", 1.0f);
	}
	
	private void ShowGameOver()
	{
		Message_ChangeToView(3);
	}
	
	private IEnumerator ChangeToView(int newView)
	{
		Views[currentView].SendMessage("Message_ViewOut");
		// View numbers are 1-based, so Message_ChangeToView(3) shows Views[2]. Start shows
		// Views[0] directly.
		currentView = newView - 1;
		yield return 0;
		Views[currentView].SendMessage("Message_ViewIn");
	}
}
