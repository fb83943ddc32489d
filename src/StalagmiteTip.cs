/*
 * Falling tip of a Stalagmite. Once Fall is called it plays a short z-rotation wobble, then turns
 * its rigidbody non-kinematic to drop. On trigger contact it impales the player through the chest,
 * or it sticks in place when it hits something else fast enough or touches an already stuck tip.
 * Update derives the rigidbody constraints from Released and Stuck every frame, and after an
 * impalement it keeps the player's chest from moving vertically. OnEnable resets all of this,
 * including the collisions an impalement switched off.
 */
using UnityEngine;
using System.Collections.Generic;
using MovementEffects;

public class StalagmiteTip : MonoBehaviour
{
    Rigidbody rb;
    Collider tipCollider;

    [SerializeField] Stalagmite stalagmite;
    
    public bool Released = false;

    [SerializeField] float MinimumKillSpeed = 0.1f;
    [SerializeField] float MinimumStuckSpeed = 1f;
    public bool Stuck = false;

    [Header("Prefall Animation")]
    [SerializeField] AnimationCurve PrefallTimeVsZRot;
    [SerializeField] float PrefallAnimDuration = 0.5f;
    float timeSinceFall = 0f;

    /// <summary>
    /// Hanging tips lock rotation and z position, a released tip may also turn about z, and a stuck
    /// tip freezes every axis.
    /// </summary>
    RigidbodyConstraints RBC_LockedRotation = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionZ;
    RigidbodyConstraints RBC_FreeRotation = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezePositionZ;
    RigidbodyConstraints RBC_LockedPosAndRot = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionX;
    
    void Awake()
    {
	}

    void Start()
    {
        // rb is assigned in OnEnable, which Unity runs before Start, so it is set here. The
        // trigger collider on the first child is kept from touching the body's own collider and
        // the stalagmite's colliders.
        tipCollider = transform.GetChild(0).GetComponent<Collider>();
        Physics.IgnoreCollision(tipCollider, rb.GetComponent<Collider>(), true);
        foreach (var col in stalagmite.GetComponents<Collider>())
        {
            Physics.IgnoreCollision(col, tipCollider, true);
        }
    }

    void Update()
    {
        if (Released)
        {
            if (Stuck)
            {
                rb.constraints = RBC_LockedPosAndRot;
            }
            else
            {
                rb.constraints = RBC_FreeRotation;
            }
        }
        else
        {
            rb.constraints = RBC_LockedRotation;
        }

        // Hard set to 0 y velocity, since player rb velocity propogates downward when player is crushed against the floor
        if(_impaledPlayer != null)
                _impaledPlayer.Ragdoll.Chest.GetComponent<Rigidbody>().velocity = new Vector3(_impaledPlayer.Ragdoll.Chest.GetComponent<Rigidbody>().velocity.x, 0f, _impaledPlayer.Ragdoll.Chest.GetComponent<Rigidbody>().velocity.z);

    }

    void OnEnable()
    {
        Released = false;
        Stuck = false;
        rb = GetComponent<Rigidbody>();
        rb.constraints = RBC_LockedRotation;

        timeSinceFall = 0f;

        // Kinematic until DoPreFallAnimation finishes, so the tip hangs still during the wobble.
        rb.isKinematic = true;
        _impaledPlayer = null;
        // Re-enables collisions with the player's chest, head and hips that a previous impalement
        // turned off; this assumes a Player exists in the scene.
        Player player = FindObjectOfType<Player>();
        Physics.IgnoreCollision(player.Ragdoll.Chest.GetComponent<Collider>(), rb.GetComponent<Collider>(), false);
        Physics.IgnoreCollision(player.Ragdoll.Head.GetComponent<Collider>(), rb.GetComponent<Collider>(), false);
        Physics.IgnoreCollision(player.Ragdoll.Hips.GetComponent<Collider>(), rb.GetComponent<Collider>(), false);
    }

    public void Fall()
    {
        // Released is set while the wobble still runs, so Update frees z rotation before the tip
        // drops.
        Timing.StartProcess(DoPreFallAnimation());
        Released = true;
    }

    void OnTriggerEnter(Collider col)
    {
        if (stalagmite.FacesUp)
            return;

        if (Stuck)
            return;

        // Prevent self collision
        if (col.gameObject.transform == transform.parent.parent)
            return;

        // Prevent death by GOT
        if (col.GetComponent<GameOverTrigger>() != null)
            return;

        // If hit already stuck tip, stick in place
        if (col.GetComponent<StalagmiteTip>() != null && col.GetComponent<StalagmiteTip>().Stuck)
        {
            // A tip that touches a stuck tip stops there as well.
            Stuck = true;
            return;
        }

        var spike = col.GetComponent<ResistSpikes>();
        if (spike != null)
        {
            rb.constraints = RBC_FreeRotation;
            return;
        }
            
        // If collides with player,skewer
        var player = col.transform.root.GetComponentInChildren<Player>();
        if (player != null)
        {
            // Prevent over-impaling
            var velocity = rb.velocity;
            // Only a tip whose constraints are RBC_FreeRotation and that moves slower than
            // MinimumKillSpeed is skipped; a still-locked tip is not filtered by speed.
            if (velocity.magnitude < MinimumKillSpeed && rb.constraints == RBC_FreeRotation)
                return;

            // Only the chest collider kills; other player parts have no effect here, and the tip
            // does not stick on them.
            if (col == player.Chest.GetComponent<Collider>())
            {
                player.CenterRigidBody.velocity = Vector3.zero;
                // The ragdoll root may move only in y and the chest only in x and y. Collisions
                // with chest, head and hips are turned off so the tip passes into the body, and
                // OnEnable turns them back on.
                player.Ragdoll.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionX;
                player.Ragdoll.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                player.Ragdoll.Chest.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionZ;
                Physics.IgnoreCollision(player.Ragdoll.Chest.GetComponent<Collider>(), rb.GetComponent<Collider>(), true);
                Physics.IgnoreCollision(player.Ragdoll.Head.GetComponent<Collider>(), rb.GetComponent<Collider>(), true);
                Physics.IgnoreCollision(player.Ragdoll.Hips.GetComponent<Collider>(), rb.GetComponent<Collider>(), true);
                player.InflictBleeding(player.Chest.transform.position, Vector3.back * 1f, 10, VoiceType.Silence);
                player.Kill(1.4f, VoiceType.ImpaleLethal, DeathType.Stalagmite);
                // Recording the player makes Update clear the chest's vertical velocity every
                // frame until OnEnable resets it.
                _impaledPlayer = player;
            }
        }
        // If it's been released and collides with anything, skewer if fast enough
        else
        {
            if (Released)
            {
                var velocity = rb.velocity;
                // The test is strictly faster than MinimumStuckSpeed: with the default 1, a speed
                // of exactly 1 does not stick.
                if (velocity.magnitude > MinimumStuckSpeed)
                {
                    Stuck = true;
                    return;
                }
            }
        }
    }
    Player _impaledPlayer;

    IEnumerator<float> DoPreFallAnimation()
    {
        float elapsed = 0f;
        // The curve is sampled at normalized progress; with a 0.5 s duration and 0.1 s frames, it
        // runs roughly five frames at 0.2, 0.4 up to 1.0.
        while (elapsed / PrefallAnimDuration < 1)
        {
            elapsed += Time.deltaTime;
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, PrefallTimeVsZRot.Evaluate(elapsed / PrefallAnimDuration));
            yield return 0f;
        }

        timeSinceFall = 0;
        rb.isKinematic = false;
    }
}
