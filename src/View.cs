/*
 * The base for menu views. Each view finds its MenuManager ancestor. Message_ViewIn animates all
 * child buttons in and then calls DoInitializeView, while Message_ViewOut calls DoDismissView and
 * then animates them out.
 */
using UnityEngine;

public class View : MonoBehaviour
{
	//componente
	protected MenuManager menuManager;
	
	private void Awake()
	{
		// MenuManager
		Transform trans = transform.parent;
		while (trans.name != "MenuManager")
		{
			trans = trans.parent;
			if (trans == null)
			{
				break;
			}
		}
		if (trans == null)
		{
			Debug.Log("MenuManager not found");
		}
		menuManager = (trans != null) ? trans.gameObject.GetComponent<MenuManager>() : null;
	}
	
	private void Message_ViewIn()
	{
		transform.BroadcastMessage("Message_AnimateIn", SendMessageOptions.DontRequireReceiver);
		DoInitializeView();	
	}
	
	protected virtual void DoInitializeView() {}
	
	private void Message_ViewOut()
	{
		// The dismiss hook runs before the children's animate-out, whereas the initialize hook
		// runs after their animate-in.
		DoDismissView();
		transform.BroadcastMessage("Message_AnimateOut", SendMessageOptions.DontRequireReceiver);
	}
	
	protected virtual void DoDismissView() {}
}
