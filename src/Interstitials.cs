using UnityEngine;

public class Interstitials : MonoBehaviour {
	
}
