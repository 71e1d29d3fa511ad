/*
 * A shield that orbits its parent's position around the world z axis at 15 degrees per second,
 * from Start until it is destroyed.
 */
using UnityEngine;
using System.Collections;

public class RotatingShield : Shield {
    private float speed = 15.0f;
    
    void Start () {
        StartCoroutine(Rotate());
    }

    IEnumerator Rotate () {
        while(true){
            transform.RotateAround (transform.parent.position, Vector3.forward, 
                                    speed * Time.deltaTime);
            yield return 0;
        }
    }
}
