/*
 * Schedules UIMover runs on a repeating timeline. Each UIMoveEvent names a mover and a start time,
 * and once elapsed time reaches that time the director calls DoMoveAnim once per cycle. After
 * SequenceDuration the clock and the record of fired events reset, so the sequence repeats;
 * enabling also restarts it.
 */
using UnityEngine;
using System.Collections.Generic;
using MovementEffects;

[System.Serializable]
public struct UIMoveEvent
{
    public UIMoveEvent (UIMover _uiMover, float _startTime)
    {
        uiMover = _uiMover;
        startTime = _startTime;
    }

    public UIMover uiMover;
    public float startTime;
}

public class UIMoverDirector : MonoBehaviour
{
    public List<UIMoveEvent> UIMoveEvents;

    public float SequenceDuration = 10f;
    float elapsed = 0f;

    List<int> OccuredEvents = new List<int>();

	// Use this for initialization
	void Start ()
    {
    }

    void OnEnable()
    {
        elapsed = 0;
        OccuredEvents.Clear();
    }

    // Update is called once per frame
    void Update ()
    {
        elapsed += Time.deltaTime;

        if (elapsed >= SequenceDuration)
        {
            elapsed = 0f;
            OccuredEvents.Clear();
        }

        foreach(var e in UIMoveEvents)
        {
            // IndexOf finds the first equal struct, so two identical entries share one index and
            // only one of them fires per cycle.
            var index = UIMoveEvents.IndexOf(e);
            if(elapsed >= e.startTime)
            {
                if(!OccuredEvents.Contains(index))
                {
                    OccuredEvents.Add(index);
                    e.uiMover.DoMoveAnim();
                }
            }
        }
	}
}
