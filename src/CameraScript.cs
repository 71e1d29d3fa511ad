/*
 * Moves the camera to frame the grid whenever the grid reports a new size, and shakes it when the
 * player loses HP. CenterCamera works out the distance at which both the grid's width and its
 * height fit the view, then flies there along a curved path. Shake jitters around the position the
 * camera held when the hit came. Both drive this object's transform, while the field of view and
 * aspect come from the main camera found in Start.
 */
using UnityEngine;
using System.Collections;

public class CameraScript : MonoBehaviour
{
    Camera camera;
    /// <summary>
    /// Set while a shake runs, so a second hit cannot start another shake that would record an
    /// already shifted position as its rest point.
    /// </summary>
    bool shaking;
    float minHeight = 5;

    void Start()
    {
        camera = Camera.main;
    }

    void onPlayerChangesHP(int points, bool moving = false)
    {
        if (points < 0 && !shaking)
        {
            shaking = true;
            StartCoroutine(Shake());
        }
    }


    void onNewGridSize()
    {
        StartCoroutine(CenterCamera());
    }

    IEnumerator CenterCamera()
    {

        Vector3 initialPosition = transform.position;
        float animationTime = 1.0f;
        float elapsedTime = 0;

        float radVAngle = camera.fieldOfView * Mathf.Deg2Rad;
        // Derives the horizontal field of view from the vertical one: at 60 degrees and aspect 1
        // it stays 60, and a wider screen gives a wider angle.
        float radHFOV = 2 * Mathf.Atan(Mathf.Tan(radVAngle / 2) * camera.aspect);
        float hFOV = Mathf.Rad2Deg * radHFOV;

        // Distance that fits half the width into half the horizontal angle. The vertical case fits
        // 0.65 of the height and adds 0.5. At 60 degrees and aspect 1, width 8 needs 4 / tan 30 ≈
        // 6.93 and height 6 needs 3.9 / 0.577 + 0.5 ≈ 7.26, so the height decides.
        float hy = Grid.Instance.width * 0.5f / Mathf.Tan(hFOV * 0.5f * Mathf.Deg2Rad);
        float vy = (Grid.Instance.height * 0.65f) / Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad) + 0.5f;

        float z = hy > vy ? hy : vy;
        z = z < minHeight ? minHeight : z;
        // The larger distance, at least 5, is pushed back by a further 10 percent. x centres
        // columns 0 to width - 1, so width 8 gives x = 3.5.
        Vector3 newPosition = new Vector3((Grid.Instance.width - 1) * 0.5f, Grid.Instance.height * 0.5f - 0.6f, -z * 1.1f);

        // The control point lies ahead of the target by half the travel distance, which bends the
        // path into an arc instead of a straight line.
        Vector3 midPoint = (newPosition + (newPosition - initialPosition).magnitude * 0.5f * Vector3.forward);

        // Grids of height 3 or less skip the flight and jump straight to the target.
        if (Grid.Instance.height > 3)
        {
            while (elapsedTime < animationTime)
            {

                elapsedTime += Time.deltaTime;
                // elapsedTime serves directly as the curve parameter because the flight lasts
                // exactly one second.
                transform.position = FreeTweening.PointThroughQuadraticBezier(initialPosition, midPoint, newPosition, elapsedTime);
                yield return 0;
            }
        }
        transform.position = newPosition;

    }

    IEnumerator Shake()
    {
        float animationTime = 1.0f;
        float elapsedTime = 0;

        float smooth = 0.15f;
        Vector3 initialPosition = transform.position;
        while (elapsedTime < animationTime)
        {
            // The offset goes left and up by random amounts of up to 0.15 at the start, shrinking
            // linearly to zero over the second.
            transform.position = initialPosition + (Vector3.left * Random.value + Vector3.up * Random.value)
                                                 * (animationTime - elapsedTime) * smooth;
            elapsedTime += Time.deltaTime;
            yield return 0;
        }
        transform.position = initialPosition;
        shaking = false;
    }

    void OnEnable()
    {
        Player.onPlayerChangesHP += onPlayerChangesHP;
        Grid.onNewGridSize += onNewGridSize;
    }

    void OnDisable()
    {
        Player.onPlayerChangesHP -= onPlayerChangesHP;
        Grid.onNewGridSize -= onNewGridSize;
    }
}
