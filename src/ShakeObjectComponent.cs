/*
 * Jitters the object randomly around the position it held when Shake was called, then snaps it
 * back; the shaking flag, set inside the coroutine, blocks a second Shake until the first ends.
 */
using UnityEngine;
using System.Collections;

public class ShakeObjectComponent: MonoBehaviour
{
    private bool shaking;

    private Vector3 pivotPosition;

    /// <summary>
    /// parameters: [x, y, length]
    /// </summary>
    public void Shake(float[] parameters)
    {
        if (shaking) {
            return;
        }
        // Captured once so every frame's offset starts from here instead of accumulating.
        pivotPosition = transform.position;
        StartCoroutine(DoShake(parameters[0], parameters[1], parameters[2]));
    }

    private IEnumerator DoShake(float x, float y, float length)
    {
        shaking = true;

        float elapsedTime = 0f;

        while (elapsedTime < length)
        {            
            // With parameters [0.5, 0.2, 1], each frame lands within ±0.5 in x and ±0.2 in y for
            // about one second.
            float offset_x = Random.Range(-x, x);
            float offset_y = Random.Range(-y, y);
            transform.position = pivotPosition + new Vector3(offset_x, offset_y, 0f);
            elapsedTime += Time.deltaTime;
            yield return 0;
        }

        transform.position = pivotPosition;        

        shaking = false;
    }
}
