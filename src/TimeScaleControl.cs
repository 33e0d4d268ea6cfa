/*
 * Advances the Animator each frame by real elapsed time, read from Time.realtimeSinceStartup, so
 * the time scale does not set the step.
 */
using UnityEngine;

public class TimeScaleControl : MonoBehaviour
{
    private Animator anim;
    private float startTime;

    void Start()
    {
        anim = GetComponent<Animator>();
    }

    /// <summary>
    /// Resetting here keeps the time spent disabled from landing as one large step.
    /// </summary>
    void OnEnable()
    {
        startTime = Time.realtimeSinceStartup;
    }

    void Update()
    {
        float deltaTime = Time.realtimeSinceStartup - startTime;
        startTime = Time.realtimeSinceStartup;
        anim.Update(deltaTime);
    }
}
