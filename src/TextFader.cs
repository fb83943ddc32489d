/*
 * Fades every child Text in and out. Each text fades to opaque over fadeInTime, holds for
 * waitTime_on, fades out over fadeOutTime and waits waitTime_off, then repeats unless OneShot is
 * set. With StartTransparent, enabling hides the texts and, when not OneShot, starts the looping
 * fades. DoOneShotFadeInAndOut runs one cycle on demand.
 */
using UnityEngine;
using MovementEffects;
using System.Collections.Generic;
using UnityEngine.UI;

public class TextFader : MonoBehaviour
{
    [SerializeField] bool OneShot;
    [SerializeField] float fadeInTime = 1f;
    [SerializeField] float waitTime_on = 1f;
    [SerializeField] float fadeOutTime = 1f;
    [SerializeField] float waitTime_off = 1f;
    [SerializeField] bool StartTransparent = true;

    // Counts the enables that started loops; a loop from an earlier one stops.
    int fadeLoop;

	// Use this for initialization
	void Start ()
    {
	}

    void OnEnable()
    {
        if (StartTransparent)
        {
            if (!OneShot)
                fadeLoop++;
            foreach (var t in GetComponentsInChildren<Text>())
            {
                t.color = new Color(t.color.r, t.color.g, t.color.b, 0f);

                if (!OneShot)
                    Timing.StartProcess(FadeTextInAndOut(t));
            }
        }
    }

    // Update is called once per frame
    void Update ()
    {
	}

    IEnumerator<float> FadeTextInAndOut(Text text)
    {
        float elapsed = 0f;
        float progress = 0f;
        // Each cycle captures fadeLoop at its start, and every phase stops once a later enable
        // bumps the counter, so re-enabling in looping mode ends the earlier loop.
        int loop = fadeLoop;

        // Both colors keep the text's RGB, so only alpha moves between 0 and 1.
        Color transparent = new Color(text.color.r, text.color.g, text.color.b, 0f);
        Color solid = new Color(text.color.r, text.color.g, text.color.b, 1f);   

        while (progress < 1 && loop == fadeLoop)
        {
            elapsed += Time.deltaTime;
            // Color.Lerp clamps progress, so an overshoot on the last frame still lands on full
            // alpha.
            progress = elapsed / fadeInTime;
            text.color = Color.Lerp(transparent, solid, progress);
            yield return 0f;
        }

        elapsed = 0;
        progress = 0;
        while (progress < 1 && loop == fadeLoop)
        {
            elapsed += Time.deltaTime;
            progress = elapsed / waitTime_on;
            yield return 0f;
        }

        elapsed = 0;
        progress = 0;
        while (progress < 1 && loop == fadeLoop)
        {
            elapsed += Time.deltaTime;
            progress = elapsed / fadeOutTime;
            text.color = Color.Lerp(solid, transparent, progress);
            yield return 0f;
        }

        elapsed = 0;
        progress = 0;
        while (progress < 1 && loop == fadeLoop)
        {
            elapsed += Time.deltaTime;
            progress = elapsed / waitTime_off;
            yield return 0f;
        }

        // A fresh process repeats the cycle; OneShot or a stale counter ends it.
        if (!OneShot && loop == fadeLoop)
            Timing.StartProcess(FadeTextInAndOut(text));
    }

    public void DoOneShotFadeInAndOut()
    {
        foreach (var t in GetComponentsInChildren<Text>())
        {
            Timing.StartProcess(FadeTextInAndOut(t));
        }
    }

}
