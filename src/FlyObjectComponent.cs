using UnityEngine;
using System.Collections;


// Script provides a component so that FreeTweening can attach a tween to any object
// (example: in case we want a GameObject to fly from point A to point B)
public class FlyObjectComponent: MonoBehaviour
{
    // whether the object is flying
    private bool flying;

    // start and end points on the path
    private float start;
    private float end;

    // how long flight takes
    public float length;

    // how long the object has been flying
    private float elapsedTime;

    private float alpha;
    private Vector3[] flyParameters;

    // Fly attaches FreeTweening to an existing object and commands it to fly on the path
    // defined by the parameters; a call is ignored if the object is currently ongoing a flight
    public void Fly(Vector3[] parameters)
    {
        if (!flying)
        {
            elapsedTime = 0f;

            // reset to the starting node on the path
            transform.position = parameters[1];

            this.flyParameters = parameters;
            StartCoroutine(DoFly());
        }
    }

    private IEnumerator DoFly()
    {
        flying = true;

        float lastTimeStamp = Time.realtimeSinceStartup;

        // fly for as long as the specified length
        while (elapsedTime < length)
        {
            // normalize the tween length to range [0, 1] where 0 corresponds to the starting point
            // and 1 corresponds to the endpoint
            float t = elapsedTime / length;

            transform.position = FreeTweening.Interpolate(flyParameters, t);

            elapsedTime += (Time.realtimeSinceStartup - lastTimeStamp);
            lastTimeStamp = Time.realtimeSinceStartup;

            yield return 0;
        }

        // fly to the ending node on the path
        transform.position = flyParameters[flyParameters.Length - 1];

        flying = false;
    }
}
