/*
 * Animates a ragdoll on the menu screen: its head glances at random points, its pupils drift, its
 * eye backgrounds rescale and its arm IK targets follow a looping dance timed in music bars. Start
 * picks the opening dance from a flag on MusicManager and then sets that flag. Update runs three
 * independent timers, and each starts a short MEC coroutine when its random interval elapses. The
 * fields nextHeadRot, nextEyePos and nextEyeScale are the shared targets those coroutines read on
 * every step. The dances chain themselves in order: an intro on the first visit, then 1, 2, 3 and
 * 4, with 4 starting 1 again forever.
 */
using MovementEffects;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RagdollMenu : MonoBehaviour
{
    /// <summary>
    /// Length of one music bar in seconds, and the unit for every D*_DurationMusicBars field. For
    /// example, 2 bars gives 2 × 1.7142857 ≈ 3.43 s.
    /// </summary>
    private const float MusicBarTime = 1.7142857f;
    // ======================
    // Variables
    // ======================

    // Head movements
    [SerializeField]
    [Header("Head Movements")]
    private GameObject RagdollHead;
    /// <summary>
    /// World-space point the head turns toward. Update moves it to a new random spot each time the
    /// head timer fires.
    /// </summary>
    [SerializeField]
    private Transform HeadLookTarget;
    [SerializeField]
    private Transform HeadLookIdleTarget;
    /// <summary>
    /// Per-axis bounds of a random offset added to HeadLookIdleTarget's position, so head glances
    /// stay around that idle point.
    /// </summary>
    [SerializeField]
    private Vector3 MinHeadLookTargetPos;
    [SerializeField]
    private Vector3 MaxHeadLookTargetPos;
    [SerializeField]
    private float MinTimeBetweenChangeDir = 0.5f;
    [SerializeField]
    private float MaxTimeBetweenChangeDir = 6.0f;
    [SerializeField]
    private float HeadMoveDuration = 0.3f;

    /// <summary>
    /// Seconds to wait before the next head glance, drawn again from the Min/Max range after each
    /// glance.
    /// </summary>
    private float NextHeadMoveTime;
    private float headMoveTimerElapsed = 0.0f;
    /// <summary>
    /// Rotation HeadLookToTarget eases toward. It is read on every step, so a new glance retargets
    /// any blend still running.
    /// </summary>
    private Quaternion nextHeadRot;

    // Eye movements
    [SerializeField]
    [Header("Facial expressions")]
    private GameObject Pupil_R;
    [SerializeField]
    private GameObject Pupil_L;
    [SerializeField]
    private GameObject Eye_BG_R;
    [SerializeField]
    private GameObject Eye_BG_L;
    [SerializeField]
    private SkinnedMeshRenderer RagdollMesh;
    [SerializeField]
    private Material FaceMaterial;
    [SerializeField]
    private Texture Face_CheeseGrin_NoEyes;
    [SerializeField]
    private Texture Face_Scared_NoEyes;
    [SerializeField]
    private Texture Face_WTF_NoEyes;

    /// <summary>
    /// Absolute local-position bounds for the pupils, not offsets. Each axis is drawn on its own
    /// between the matching components.
    /// </summary>
    [SerializeField]
    private Vector3 PupilMinPos;
    [SerializeField]
    private Vector3 PupilMaxPos;
    [SerializeField]
    private float MinTimeBetweenEyeMoves = 0.5f;
    [SerializeField]
    private float MaxTimeBetweenEyeMoves = 6.0f;
    [SerializeField]
    private float EyeMoveDuration = 0.3f;
    /// <summary>
    /// Range for the eye background's local z scale only. With both left at 1.0, every timed
    /// rescale draws 1.0.
    /// </summary>
    [SerializeField]
    private float EyeBG_MinScale = 1.0f;
    [SerializeField]
    private float EyeBG_MaxScale = 1.0f;
    [SerializeField]
    private float MinTimeBetweenEyeScales = 0.5f;
    [SerializeField]
    private float MaxTimeBetweenEyeScales = 6.0f;
    [SerializeField]
    private float EyeScaleDuration = 0.3f;

    private float NextEyeMoveTime;
    private float eyeMoveTimerElapsed = 0.0f;
    private Vector3 nextEyePos;
    /// <summary>
    /// Never set in Start, so it begins at 0 and the first Update starts an eye-scale blend
    /// straight away.
    /// </summary>
    private float NextEyeScaleTime;
    private float eyeScaleTimerElapsed = 0.0f;
    /// <summary>
    /// Target z scale read on every step by EyeScaleToNextSize. Both Update and
    /// SetExpression_Scared write it.
    /// </summary>
    private float nextEyeScale;

    // IK Targets
    [SerializeField]
    [Header("IK Targets")]
    private GameObject IKT_Hand_R;
    [SerializeField]
    private GameObject IKT_Elbow_R;
    [SerializeField]
    private GameObject IKT_Hand_L;
    [SerializeField]
    private GameObject IKT_Elbow_L;

    [SerializeField]
    [Header("Dance 0 (Intro)")]
    private float D0_DurationMusicBars = 1.0f;

    [SerializeField]
    private Transform D0_IKT_Start_Hand_R;
    [SerializeField]
    private Transform D0_IKT_End_Hand_R;
    [SerializeField]
    private Transform D0_IKT_Start_Elbow_R;
    [SerializeField]
    private Transform D0_IKT_End_Elbow_R;
    [SerializeField]
    private Transform D0_IKT_Start_Hand_L;
    [SerializeField]
    private Transform D0_IKT_End_Hand_L;
    [SerializeField]
    private Transform D0_IKT_Start_Elbow_L;
    [SerializeField]
    private Transform D0_IKT_End_Elbow_L;

    [Header("Dance 1")]
    [SerializeField]
    private float D1_DurationMusicBars = 2.0f;
    /// <summary>
    /// A float compared against an integer counter, so a fractional value rounds the pass count up.
    /// For example, 7.5 gives 8 passes.
    /// </summary>
    [SerializeField]
    private float D1_Repetitions = 8f;

    [SerializeField]
    private Transform D1_IKT_Start_Hand_R;
    [SerializeField]
    private Transform D1_IKT_End_Hand_R;
    [SerializeField]
    private Transform D1_IKT_Start_Elbow_R;
    [SerializeField]
    private Transform D1_IKT_End_Elbow_R;
    [SerializeField]
    private Transform D1_IKT_Start_Hand_L;
    [SerializeField]
    private Transform D1_IKT_End_Hand_L;
    [SerializeField]
    private Transform D1_IKT_Start_Elbow_L;
    [SerializeField]
    private Transform D1_IKT_End_Elbow_L;

    [Header("Dance 2")]
    [SerializeField]
    private float D2_DurationMusicBars = 2.0f;
    [SerializeField]
    private float D2_Repetitions = 8.0f;

    [SerializeField]
    private Transform D2_IKT_Start_Hand_R;
    [SerializeField]
    private Transform D2_IKT_End_Hand_R;
    [SerializeField]
    private Transform D2_IKT_Start_Elbow_R;
    [SerializeField]
    private Transform D2_IKT_End_Elbow_R;
    [SerializeField]
    private Transform D2_IKT_Start_Hand_L;
    [SerializeField]
    private Transform D2_IKT_End_Hand_L;
    [SerializeField]
    private Transform D2_IKT_Start_Elbow_L;
    [SerializeField]
    private Transform D2_IKT_End_Elbow_L;


    [Header("Dance 3")]
    [SerializeField]
    private float D3_DurationMusicBars = 2.0f;
    [SerializeField]
    private float D3_Repetitions = 8.0f;

    [SerializeField]
    private Transform D3_IKT_Start_Hand_R;
    [SerializeField]
    private Transform D3_IKT_End_Hand_R;
    [SerializeField]
    private Transform D3_IKT_Start_Elbow_R;
    [SerializeField]
    private Transform D3_IKT_End_Elbow_R;
    [SerializeField]
    private Transform D3_IKT_Start_Hand_L;
    [SerializeField]
    private Transform D3_IKT_End_Hand_L;
    [SerializeField]
    private Transform D3_IKT_Start_Elbow_L;
    [SerializeField]
    private Transform D3_IKT_End_Elbow_L;

    [Header("Dance 4")]
    [SerializeField]
    private float D4_DurationMusicBars = 2.0f;
    [SerializeField]
    private float D4_Repetitions = 8.0f;

    [SerializeField]
    private Transform D4_IKT_Start_Hand_R;
    [SerializeField]
    private Transform D4_IKT_End_Hand_R;
    [SerializeField]
    private Transform D4_IKT_Start_Elbow_R;
    [SerializeField]
    private Transform D4_IKT_End_Elbow_R;
    [SerializeField]
    private Transform D4_IKT_Start_Hand_L;
    [SerializeField]
    private Transform D4_IKT_End_Hand_L;
    [SerializeField]
    private Transform D4_IKT_Start_Elbow_L;
    [SerializeField]
    private Transform D4_IKT_End_Elbow_L;

    /// <summary>
    /// Face material taken from this renderer in Start. The SetExpression methods swap its main
    /// texture.
    /// </summary>
    private Material faceMaterial;

    // ======================
    // Unity Functions
    // ======================

    // Use this for initialization
    private void Start()
    {
        // Renderer.materials hands back this renderer's own material instances, so swapping the
        // texture affects only this mesh. Index 1 needs the mesh to have at least two material
        // slots.
        faceMaterial = RagdollMesh.materials[1];

        // Seeds the first head and pupil waits. The eye-scale wait is left at its default of 0.
        NextHeadMoveTime = Random.Range(MinTimeBetweenChangeDir, MaxTimeBetweenChangeDir);
        NextEyeMoveTime = Random.Range(MinTimeBetweenEyeMoves, MaxTimeBetweenEyeMoves);

        // If we're repeating the menu, play the second dance
        if (MusicManager.Instance.MenuHasOccuredOnce)
        {
            // On repeat visits the intro is skipped and the loop begins at dance 1, starting from
            // wherever the IK targets currently are.
            Timing.StartProcess(DoDance_1());
        }
        else
        {
            Timing.StartProcess(DoDance_0());
        }
        // Set after the check so that only the very first menu shows the intro.
        MusicManager.Instance.MenuHasOccuredOnce = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Look in the direction of the current look target
        headMoveTimerElapsed += Time.deltaTime;
        // Fires once the elapsed time reaches the drawn wait. For example, a wait of 2.3 s fires
        // on the first frame at or past 2.3 s, and the timer restarts from 0 rather than carrying
        // the overshoot.
        if (headMoveTimerElapsed >= NextHeadMoveTime)
        {
            headMoveTimerElapsed = 0.0f;
            // The new target is the idle point plus a random offset, so it tracks the idle point
            // if that object moves.
            HeadLookTarget.position = HeadLookIdleTarget.position + new Vector3(
                Random.Range(MinHeadLookTargetPos.x, MaxHeadLookTargetPos.x),
                Random.Range(MinHeadLookTargetPos.y, MaxHeadLookTargetPos.y),
                Random.Range(MinHeadLookTargetPos.z, MaxHeadLookTargetPos.z));
            // The rotation is computed once, from the head's position at this moment.
            // HeadLookToTarget then blends toward this fixed rotation and does not keep following
            // the target.
            nextHeadRot = Quaternion.LookRotation(HeadLookTarget.position - RagdollHead.transform.position);
            NextHeadMoveTime = Random.Range(MinTimeBetweenChangeDir, MaxTimeBetweenChangeDir);

            // Starts a new blend each time the timer fires, without waiting for the previous one
            // to finish.
            Timing.StartProcess(HeadLookToTarget());
        }
        else
        {
            // On every frame the timer does not fire, the head snaps its facing to the look
            // target.
            RagdollHead.transform.LookAt(HeadLookTarget.position);
        }

        // Move the pupils towards the next position
        eyeMoveTimerElapsed += Time.deltaTime;
        if (eyeMoveTimerElapsed >= NextEyeMoveTime)
        {
            eyeMoveTimerElapsed = 0.0f;
            // A fresh absolute pupil position inside the Min/Max box, shared by both eyes.
            nextEyePos = new Vector3(
                Random.Range(PupilMinPos.x, PupilMaxPos.x),
                Random.Range(PupilMinPos.y, PupilMaxPos.y),
                Random.Range(PupilMinPos.z, PupilMaxPos.z));
            NextEyeMoveTime = Random.Range(MinTimeBetweenEyeMoves, MaxTimeBetweenEyeMoves);

            Timing.StartProcess(EyeMoveToNextPos());
        }

        eyeScaleTimerElapsed += Time.deltaTime;
        // Same timer pattern as the head and pupils, but driving the eye-background scale.
        if (eyeScaleTimerElapsed >= NextEyeScaleTime)
        {
            eyeScaleTimerElapsed = 0.0f;
            // With EyeBG_MinScale equal to EyeBG_MaxScale this is constant, which also undoes a
            // Scared enlargement at the next tick.
            nextEyeScale = Random.Range(EyeBG_MinScale, EyeBG_MaxScale);
            NextEyeScaleTime = Random.Range(MinTimeBetweenEyeScales, MaxTimeBetweenEyeScales);

            Timing.StartProcess(EyeScaleToNextSize());
        }
    }

    /// <summary>
    /// Eases the head's rotation from where it is now to nextHeadRot over HeadMoveDuration seconds,
    /// one step per frame.
    /// </summary>
    private IEnumerator<float> HeadLookToTarget()
    {
        // The starting rotation is captured once, so the blend runs linearly from a fixed origin
        // rather than closing a fraction of the gap each frame.
        Quaternion curRot = RagdollHead.transform.rotation;

        float progress = 0.0f;
        float timeElapsed = 0.0f;

        while(progress < 1.0f)
        {
            timeElapsed += Time.deltaTime;

            progress = timeElapsed / HeadMoveDuration;

            // Quaternion.Lerp clamps t to 0..1, so the last frame, where progress has overshot 1,
            // lands exactly on nextHeadRot.
            RagdollHead.transform.rotation = Quaternion.Lerp(curRot, nextHeadRot, progress);

            yield return 0.0f;
        }
    }

    /// <summary>
    /// Moves both pupils together toward nextEyePos over EyeMoveDuration seconds.
    /// </summary>
    private IEnumerator<float> EyeMoveToNextPos()
    {
        // Only the left pupil's position is sampled. Both pupils are then set to the same
        // interpolated value, so the right one jumps onto the left one's path on the first step.
        Vector3 curPos = Pupil_L.transform.localPosition;

        float progress = 0.0f;
        float timeElapsed = 0.0f;

        while(progress < 1.0f)
        {
            timeElapsed += Time.deltaTime;

            progress = timeElapsed / EyeMoveDuration;

            Pupil_L.transform.localPosition = Vector3.Lerp(curPos, nextEyePos, progress);
            Pupil_R.transform.localPosition = Vector3.Lerp(curPos, nextEyePos, progress);

            yield return 0.0f;
        }
    }

    /// <summary>
    /// Blends the z scale of both eye backgrounds toward nextEyeScale over EyeScaleDuration
    /// seconds.
    /// </summary>
    private IEnumerator<float> EyeScaleToNextSize()
    {
        // The start value comes from the left background only. The right one takes the same values
        // from the first step on.
        float curScale = Eye_BG_L.transform.localScale.z;

        float progress = 0.0f;
        float timeElapsed = 0.0f;
        float finalScale = 0.0f;

        while (progress < 1.0f)
        {
            timeElapsed += Time.deltaTime;

            progress = timeElapsed / EyeScaleDuration;
            finalScale = Mathf.Lerp(curScale, nextEyeScale, progress);

            // x and y are re-read and kept, so only the z axis changes.
            Eye_BG_L.transform.localScale = new Vector3(Eye_BG_L.transform.localScale.x, Eye_BG_L.transform.localScale.y, finalScale);
            Eye_BG_R.transform.localScale = new Vector3(Eye_BG_R.transform.localScale.x, Eye_BG_R.transform.localScale.y, finalScale);

            yield return 0.0f;
        }
    }

    /// <summary>
    /// Swaps only the face texture. The eyes are separate objects and keep moving as they were.
    /// </summary>
    public void SetExpression_CheeseGrin()
    {
        faceMaterial.mainTexture = Face_CheeseGrin_NoEyes;
    }

    public void SetExpression_Scared()
    {
        faceMaterial.mainTexture = Face_Scared_NoEyes;

        // Pushes the eyes to 1.1 scale straight away instead of waiting for the timer. The next
        // timed rescale sets nextEyeScale again from the configured range.
        nextEyeScale = 1.1f;
        Timing.StartProcess(EyeScaleToNextSize());
    }

    public void SetExpression_WTF()
    {
        faceMaterial.mainTexture = Face_WTF_NoEyes;
    }

    /// <summary>
    /// Intro dance: each IK target is blended between its authored start and end transforms. The
    /// start and end positions are re-read every frame, so moving them in the scene moves the dance
    /// too.
    /// </summary>
    private IEnumerator<float> DoDance_0()
    {
        float progress = 0.0f;
        float timeElapsed = 0.0f;

        while (progress < 1.0f)
        {
            timeElapsed += Time.deltaTime;

            // Progress is elapsed time over the length in seconds. For example, 1 bar = 1.714 s,
            // so after 0.857 s each target sits halfway between its start and end.
            progress = timeElapsed / (D0_DurationMusicBars * MusicBarTime);

            IKT_Hand_L.transform.position = Vector3.Lerp(D0_IKT_Start_Hand_L.position, D0_IKT_End_Hand_L.position, progress);
            IKT_Elbow_L.transform.position = Vector3.Lerp(D0_IKT_Start_Elbow_L.position, D0_IKT_End_Elbow_L.position, progress);
            IKT_Hand_R.transform.position = Vector3.Lerp(D0_IKT_Start_Hand_R.position, D0_IKT_End_Hand_R.position, progress);
            IKT_Elbow_R.transform.position = Vector3.Lerp(D0_IKT_Start_Elbow_R.position, D0_IKT_End_Elbow_R.position, progress);

            yield return 0.0f;
        }

        // Start our real dance
        Timing.StartProcess(DoDance_1());
    }

    /// <summary>
    /// Dance 1 runs D1_Repetitions passes. Each pass moves the four IK targets out to the End poses
    /// during the first half and back to the Start poses during the second half.
    /// </summary>
    private IEnumerator<float> DoDance_1()
    {
        int danceRepetitions = 0;

        while(danceRepetitions < D1_Repetitions)
        {
            // The current positions are captured at the start of each pass. The first pass
            // therefore blends in from wherever the previous dance stopped. Later passes start
            // from the Start poses, because the clamped second half ends exactly there.
            Vector3 hand_L_StartPos = IKT_Hand_L.transform.position;
            Vector3 hand_R_StartPos = IKT_Hand_R.transform.position;
            Vector3 elbow_L_StartPos = IKT_Elbow_L.transform.position;
            Vector3 elbow_R_StartPos = IKT_Elbow_R.transform.position;

            float timeElapsed = 0.0f;

            float progress = 0.0f;

            while(progress < 1.0f)
            {
                timeElapsed += Time.deltaTime;

                // For example, 2 bars ≈ 3.43 s per pass: about 1.71 s out and 1.71 s back. Eight
                // passes take about 27.4 s.
                progress = timeElapsed / (D1_DurationMusicBars * MusicBarTime);

                // progress × 2 maps the first half onto 0..1. At progress 0.25 each target is
                // halfway from its captured position to its End pose.
                if(progress <= 0.5f)
                {
                    IKT_Hand_L.transform.position = Vector3.Lerp(hand_L_StartPos, D1_IKT_End_Hand_L.position, progress * 2.0f);
                    IKT_Elbow_L.transform.position = Vector3.Lerp(elbow_L_StartPos, D1_IKT_End_Elbow_L.position, progress * 2.0f);
                    IKT_Hand_R.transform.position = Vector3.Lerp(hand_R_StartPos, D1_IKT_End_Hand_R.position, progress * 2.0f);
                    IKT_Elbow_R.transform.position = Vector3.Lerp(elbow_R_StartPos, D1_IKT_End_Elbow_R.position, progress * 2.0f);
                }
                else
                {
                    // (progress − 0.5) × 2 maps the second half onto 0..1. At progress 0.75 each
                    // target is halfway from End back to Start, and an overshoot past 1 is clamped
                    // onto Start.
                    IKT_Hand_L.transform.position = Vector3.Lerp(D1_IKT_End_Hand_L.position, D1_IKT_Start_Hand_L.position, (progress - 0.5f) * 2.0f);
                    IKT_Elbow_L.transform.position = Vector3.Lerp(D1_IKT_End_Elbow_L.position, D1_IKT_Start_Elbow_L.position, (progress - 0.5f) * 2.0f);
                    IKT_Hand_R.transform.position = Vector3.Lerp(D1_IKT_End_Hand_R.position, D1_IKT_Start_Hand_R.position, (progress - 0.5f) * 2.0f);
                    IKT_Elbow_R.transform.position = Vector3.Lerp(D1_IKT_End_Elbow_R.position, D1_IKT_Start_Elbow_R.position, (progress - 0.5f) * 2.0f);
                }

                yield return 0.0f;
            }

            ++danceRepetitions;
        }

        // Hands control to dance 2 once every pass of this dance is done.
        Timing.StartProcess(DoDance_2());
    }

    /// <summary>
    /// Same out-and-back pattern as dance 1, using the D2 poses, bar count and pass count.
    /// </summary>
    private IEnumerator<float> DoDance_2()
    {
        int danceRepetitions = 0;

        // The counter is local to this run, so every time the loop comes round to this dance it
        // plays its full number of passes again.
        while (danceRepetitions < D2_Repetitions)
        {
            Vector3 hand_L_StartPos = IKT_Hand_L.transform.position;
            Vector3 hand_R_StartPos = IKT_Hand_R.transform.position;
            Vector3 elbow_L_StartPos = IKT_Elbow_L.transform.position;
            Vector3 elbow_R_StartPos = IKT_Elbow_R.transform.position;

            float timeElapsed = 0.0f;

            float progress = 0.0f;

            while (progress < 1.0f)
            {
                timeElapsed += Time.deltaTime;

                progress = timeElapsed / (D2_DurationMusicBars * MusicBarTime);

                if (progress <= 0.5f)
                {
                    IKT_Hand_L.transform.position = Vector3.Lerp(hand_L_StartPos, D2_IKT_End_Hand_L.position, progress * 2.0f);
                    IKT_Elbow_L.transform.position = Vector3.Lerp(elbow_L_StartPos, D2_IKT_End_Elbow_L.position, progress * 2.0f);
                    IKT_Hand_R.transform.position = Vector3.Lerp(hand_R_StartPos, D2_IKT_End_Hand_R.position, progress * 2.0f);
                    IKT_Elbow_R.transform.position = Vector3.Lerp(elbow_R_StartPos, D2_IKT_End_Elbow_R.position, progress * 2.0f);
                }
                else
                {
                    IKT_Hand_L.transform.position = Vector3.Lerp(D2_IKT_End_Hand_L.position, D2_IKT_Start_Hand_L.position, (progress - 0.5f) * 2.0f);
                    IKT_Elbow_L.transform.position = Vector3.Lerp(D2_IKT_End_Elbow_L.position, D2_IKT_Start_Elbow_L.position, (progress - 0.5f) * 2.0f);
                    IKT_Hand_R.transform.position = Vector3.Lerp(D2_IKT_End_Hand_R.position, D2_IKT_Start_Hand_R.position, (progress - 0.5f) * 2.0f);
                    IKT_Elbow_R.transform.position = Vector3.Lerp(D2_IKT_End_Elbow_R.position, D2_IKT_Start_Elbow_R.position, (progress - 0.5f) * 2.0f);
                }

                yield return 0.0f;
            }

            ++danceRepetitions;
        }

        // Passes control on to dance 3.
        Timing.StartProcess(DoDance_3());
    }

    /// <summary>
    /// Same out-and-back pattern as dance 1, using the D3 poses, bar count and pass count.
    /// </summary>
    private IEnumerator<float> DoDance_3()
    {
        int danceRepetitions = 0;

        while (danceRepetitions < D3_Repetitions)
        {
            Vector3 hand_L_StartPos = IKT_Hand_L.transform.position;
            Vector3 hand_R_StartPos = IKT_Hand_R.transform.position;
            Vector3 elbow_L_StartPos = IKT_Elbow_L.transform.position;
            Vector3 elbow_R_StartPos = IKT_Elbow_R.transform.position;

            float timeElapsed = 0.0f;

            float progress = 0.0f;

            while (progress < 1.0f)
            {
                timeElapsed += Time.deltaTime;

                progress = timeElapsed / (D3_DurationMusicBars * MusicBarTime);

                if (progress <= 0.5f)
                {
                    IKT_Hand_L.transform.position = Vector3.Lerp(hand_L_StartPos, D3_IKT_End_Hand_L.position, progress * 2.0f);
                    IKT_Elbow_L.transform.position = Vector3.Lerp(elbow_L_StartPos, D3_IKT_End_Elbow_L.position, progress * 2.0f);
                    IKT_Hand_R.transform.position = Vector3.Lerp(hand_R_StartPos, D3_IKT_End_Hand_R.position, progress * 2.0f);
                    IKT_Elbow_R.transform.position = Vector3.Lerp(elbow_R_StartPos, D3_IKT_End_Elbow_R.position, progress * 2.0f);
                }
                else
                {
                    IKT_Hand_L.transform.position = Vector3.Lerp(D3_IKT_End_Hand_L.position, D3_IKT_Start_Hand_L.position, (progress - 0.5f) * 2.0f);
                    IKT_Elbow_L.transform.position = Vector3.Lerp(D3_IKT_End_Elbow_L.position, D3_IKT_Start_Elbow_L.position, (progress - 0.5f) * 2.0f);
                    IKT_Hand_R.transform.position = Vector3.Lerp(D3_IKT_End_Hand_R.position, D3_IKT_Start_Hand_R.position, (progress - 0.5f) * 2.0f);
                    IKT_Elbow_R.transform.position = Vector3.Lerp(D3_IKT_End_Elbow_R.position, D3_IKT_Start_Elbow_R.position, (progress - 0.5f) * 2.0f);
                }

                yield return 0.0f;
            }

            ++danceRepetitions;
        }

        // Passes control on to dance 4.
        Timing.StartProcess(DoDance_4());
    }

    /// <summary>
    /// The last dance in the loop, using the D4 poses, bar count and pass count. When it finishes
    /// it restarts dance 1, so dances 1 to 4 repeat with no end.
    /// </summary>
    private IEnumerator<float> DoDance_4()
    {
        int danceRepetitions = 0;

        // If D4_Repetitions is 0 or less, this body is skipped and dance 1 starts again within the
        // same step.
        while (danceRepetitions < D4_Repetitions)
        {
            Vector3 hand_L_StartPos = IKT_Hand_L.transform.position;
            Vector3 hand_R_StartPos = IKT_Hand_R.transform.position;
            Vector3 elbow_L_StartPos = IKT_Elbow_L.transform.position;
            Vector3 elbow_R_StartPos = IKT_Elbow_R.transform.position;

            float timeElapsed = 0.0f;

            float progress = 0.0f;

            while (progress < 1.0f)
            {
                timeElapsed += Time.deltaTime;

                progress = timeElapsed / (D4_DurationMusicBars * MusicBarTime);

                if (progress <= 0.5f)
                {
                    IKT_Hand_L.transform.position = Vector3.Lerp(hand_L_StartPos, D4_IKT_End_Hand_L.position, progress * 2.0f);
                    IKT_Elbow_L.transform.position = Vector3.Lerp(elbow_L_StartPos, D4_IKT_End_Elbow_L.position, progress * 2.0f);
                    IKT_Hand_R.transform.position = Vector3.Lerp(hand_R_StartPos, D4_IKT_End_Hand_R.position, progress * 2.0f);
                    IKT_Elbow_R.transform.position = Vector3.Lerp(elbow_R_StartPos, D4_IKT_End_Elbow_R.position, progress * 2.0f);
                }
                else
                {
                    IKT_Hand_L.transform.position = Vector3.Lerp(D4_IKT_End_Hand_L.position, D4_IKT_Start_Hand_L.position, (progress - 0.5f) * 2.0f);
                    IKT_Elbow_L.transform.position = Vector3.Lerp(D4_IKT_End_Elbow_L.position, D4_IKT_Start_Elbow_L.position, (progress - 0.5f) * 2.0f);
                    IKT_Hand_R.transform.position = Vector3.Lerp(D4_IKT_End_Hand_R.position, D4_IKT_Start_Hand_R.position, (progress - 0.5f) * 2.0f);
                    IKT_Elbow_R.transform.position = Vector3.Lerp(D4_IKT_End_Elbow_R.position, D4_IKT_Start_Elbow_R.position, (progress - 0.5f) * 2.0f);
                }

                yield return 0.0f;
            }

            ++danceRepetitions;
        }

        // Start repeating these dance moves (we're probably on a loop)
        Timing.StartProcess(DoDance_1());
    }
}
