/*
 * Raises onShieldExplodes with its position and forward direction when a Player-tagged collider
 * enters its trigger, then destroys itself.
 */
using UnityEngine;

public class Shield :MonoBehaviour {

    public delegate void ShieldExplodes (Vector3 position, Vector3 forward);
    public static event ShieldExplodes onShieldExplodes;

    protected void OnTriggerEnter (Collider other) {
        if(other.tag == "Player"){
            onShieldExplodes(transform.position, transform.forward);
            Destroy(gameObject);
        }
    }
}
