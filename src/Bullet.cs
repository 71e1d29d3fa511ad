/*
 * Moves a projectile along its local up axis each frame: lasers fly straight from Awake, and
 * rockets steer toward a target sent by message. Each mode's coroutine counts timeAlive and
 * destroys the object when it reaches its limit. Hitting a Player-tagged trigger passes the effect
 * to the player and also destroys the object. OnDestroy then reports the position and mode color
 * through onBulletDestroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Bullet : MonoBehaviour {
    public delegate void BulletDestroyed(Vector3 position, Color c);
    public static event BulletDestroyed onBulletDestroyed;
    public enum modes{
        laser, rocket
    }
    private float VELOCITY;
    private float TTL = 10.0f;
    private float FUEL = 7.5f;
    private float TURN_SPEED = 2.5f; //radians per second

    private float timeAlive = 0.0f;
    private bool collided = false; //in case of triggering the same collider twice.
    private bool reactivate = false;
    private bool followingTarget = false;
    
    private Color color;

    private EffectEntity effect;

    public modes mode;

    void Awake () {
        effect = new EffectEntity();
        effect.lifeModifier = -1;
        // Only lasers start moving here; a rocket stays still until Message_SetTarget starts its
        // coroutine.
        if(mode == modes.laser){
            StartCoroutine(Laser());
            color = new Color(0.89f, 0.51f, 0.41f);
        }else{
            color = new Color(0.78f, 0.20f, 0.31f);
        }
    }

    protected IEnumerator Laser () {
        VELOCITY = 0.5f;
        TTL = 10.0f;
        // At 0.5 units per second for 10 seconds, a laser travels 5 units before being destroyed.
        while(timeAlive < TTL){
            transform.position += transform.up * VELOCITY * Time.deltaTime; //UP IN MODEL IS 2D FORWAR
            timeAlive += Time.deltaTime;
            
            yield return 0;
        }
        Destroy(gameObject);
    }

    void Message_SetTarget (Transform t) {
        // A repeated target message refuels the running rocket through reactivate instead of
        // starting a second coroutine, and it raises the destroyed event at the rocket's current
        // position.
        if(followingTarget){
            if(onBulletDestroyed != null)
                onBulletDestroyed(transform.position, color);
            reactivate = true;
        }else{
            StartCoroutine(Rocket(t));
            followingTarget = true;
        }
    }

    protected IEnumerator Rocket (Transform target) {
        VELOCITY = 1.5f;
        TTL = 7.5f;
        
        // The loop is bounded by FUEL, not TTL: 7.5 seconds at 1.5 units per second is about 11.25
        // units, unless reactivate resets timeAlive.
        while(timeAlive < FUEL){
            if(reactivate){
                reactivate = false;
                timeAlive = 0.0f;
            }
            // Keeps the forward axis and points the up axis, which is the travel direction, at the
            // target; Lerp turns about 0.04 of the way per frame at 60 frames per second.
            Quaternion newRotation = Quaternion.LookRotation(transform.forward,
                                        target.position - transform.position);
            transform.rotation = Quaternion.Lerp(transform.rotation,
                                                newRotation,
                                                TURN_SPEED * Time.deltaTime);
            transform.position += transform.up * VELOCITY * Time.deltaTime; //UP IN MODEL IS 2D FORWAR
            timeAlive += Time.deltaTime;
            yield return 0;
        }
        Destroy(gameObject);
    }

    void OnTriggerEnter(Collider other) {
        if(!(other.tag == "Player") || collided) return;
        collided = true;
        
        Player.Instance.Message_NewEffect(effect);

        Destroy(gameObject);
    }

    void OnDestroy () {
        if(onBulletDestroyed != null)
            onBulletDestroyed(transform.position, color);
    }
}
