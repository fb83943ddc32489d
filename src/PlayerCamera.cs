/*
 * Moves the camera toward the target's position plus an offset, using SmoothDamp in FixedUpdate.
 * The smoothing time normally comes from a curve keyed on the camera's distance from that point.
 * For the first two seconds after a target is present, it uses a short fixed time instead. Offset
 * changes run as coroutines under the Timing scheduler; they rewrite currentOffset, which
 * FixedUpdate reads on every step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

public class PlayerCamera : MonoBehaviour
{
    public Transform target;

    [SerializeField]
    Vector3 currentOffset;
    [SerializeField]
    Vector3 DefaultOffset = new Vector3(0f, 0.56f, -6f);

    [SerializeField] AnimationCurve DistanceToTargetVsDampTime;

    Vector3 velocity;

    #region Single Instance
    static PlayerCamera _instance;
    public static PlayerCamera Instance
    {
        get
        {
            if(_instance == null)
            {
                // The instance is looked up in the scene on first access and cached after that; it
                // stays null if no PlayerCamera exists.
                _instance = GameObject.FindObjectOfType(typeof(PlayerCamera)) as PlayerCamera;
            }
            return _instance;
        }
    }
    #endregion

    void OnEnable()
    {
        currentOffset = DefaultOffset;
    }

    float RestartDampTime = 0.15f;
    float RestartTimeDuration = 2f;
    float restartTimeElapsed = 0f;

    void FixedUpdate()
    {
        if (target != null)
        {
            restartTimeElapsed += Time.deltaTime;
            // Only x and y count, so z depth never affects the damp time; with the camera at (0,0)
            // and target plus offset at (3,4), the curve is evaluated at 5.
            float distance = Vector2.Distance(new Vector2(target.transform.position.x + currentOffset.x, target.transform.position.y + currentOffset.y), new Vector2(transform.position.x, transform.position.y));
            float dampTime = DistanceToTargetVsDampTime.Evaluate(distance);
            // For two seconds after a target becomes non-null, the fixed short damp time overrides
            // the curve so the camera catches up quickly.
            if (restartTimeElapsed < RestartTimeDuration)
            {
                dampTime = RestartDampTime;
            }
            transform.position = Vector3.SmoothDamp(transform.position, target.position + currentOffset, ref velocity, dampTime);
        }
        else
        {
            // Resetting while there is no target gives the next assigned target the fast catch-up
            // window again.
            restartTimeElapsed = 0f;
        }
    }

    public void TransitionCameraOffset(Vector3 newOffset, float transitionDuration)
    {
        Timing.StartProcess(DoOffsetTransition(newOffset, transitionDuration));
    }

    IEnumerator<float> DoOffsetTransition(Vector3 newOffset, float transitionDuration)
    {
        float timeElapsed = 0f;
        float lerpVal = 0f;
        Vector3 startOffet = currentOffset;
        while (lerpVal < 1f)
        {
            timeElapsed += Time.deltaTime;
            // With 0.25 s frames and a duration of 1, lerpVal reaches 1 on the fourth frame; Lerp
            // clamps, so the offset ends exactly on newOffset.
            lerpVal = timeElapsed / transitionDuration;
            currentOffset = Vector3.Lerp(startOffet, newOffset, lerpVal);

            yield return 0f;
        }
    }

    public void ResetCameraOffset(float transitionDuration)
    {
        Timing.StartProcess(DoOffsetTransition(DefaultOffset, transitionDuration));
    }
}
