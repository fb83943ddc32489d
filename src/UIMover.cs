/*
 * Moves a UI element by X and Y offset curves from its starting anchored position, for a run
 * length of TimeVsPosX.Duration(). Without a director it starts itself in Start and restarts after
 * every run; with one, each DoMoveAnim call plays a single run.
 */
using UnityEngine;
using MovementEffects;
using System.Collections.Generic;

public class UIMover : MonoBehaviour
{
    [SerializeField]
    bool UsesDirector = true;

    [SerializeField]
    AnimationCurve TimeVsPosX;

    [SerializeField]
    AnimationCurve TimeVsPosY;

    Vector2 startingPosition;

    RectTransform rect;

	// Use this for initialization
	void Start ()
    {
        // DoMoveAnim needs these set, so it must not run before Start.
        rect = GetComponent<RectTransform>();
        startingPosition = rect.anchoredPosition;

        if(!UsesDirector)
            DoMoveAnim();
    }

    public void DoMoveAnim()
    {
        Timing.StartProcess(IEnum_DoMoveAnim());
    }

    IEnumerator<float> IEnum_DoMoveAnim()
    {
        float elapsed = 0f;
        var duration = TimeVsPosX.Duration();

        while(elapsed / duration < 1)
        {
            elapsed += Time.deltaTime;
            rect.anchoredPosition = startingPosition + new Vector2(TimeVsPosX.Evaluate(elapsed), TimeVsPosY.Evaluate(elapsed));
            yield return 0f;
        }

        if(!UsesDirector)
            DoMoveAnim();
    }
}
