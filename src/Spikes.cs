/*
 * Spike trap trigger that catches bodies entering it and damps their velocity against the spike's
 * up direction. What happens next depends on what it hit: a Player bleeds and may be killed, a
 * PlayerRagdoll bleeds, and any other rigidbody root only gets a stab sound. Entered colliders are
 * kept in ImpaledColliders, so Update keeps damping them every frame and a repeat entry skips the
 * sound and the kill. SideCollider is switched off while something is caught, and back on once the
 * list empties in OnTriggerExit or the component is re-enabled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Spikes : MonoBehaviour
{
    /// <summary>
    /// Seconds that must pass after a stab sound before PlayStabSound will play another.
    /// </summary>
    [SerializeField] float MinSoundReplayDelay = 0.5f;
    [SerializeField] float TimeToGOAfterDeath = 2.5f;
    [SerializeField] AnimationCurve ImpactSpeedVsBleedCount;
    [SerializeField] AudioClip SE_Stab;

    [Header("Bleed Effect")]
    [SerializeField] AnimationCurve ImpactSpeedVsStabSoundVolume;
    [SerializeField] AnimationCurve ImpactSpeedVsStabSoundPitch;
    [SerializeField] AnimationCurve ImpactSpeedVsBloodForce;

    [Header ("Collision")]
    [SerializeField] GameObject SideCollider;

    /// <summary>
    /// Colliders currently caught by the spikes, each held once; OnEnable replaces it with an empty
    /// list.
    /// </summary>
    [SerializeField] List<Collider> ImpaledColliders = new List<Collider>();

    AudioSource audioSource;
    /// <summary>
    /// Seconds since the last stab sound; it grows every frame in Update and is reset only when a
    /// sound plays.
    /// </summary>
    float soundDelayElapsed;

    void OnEnable()
    {
        ImpaledColliders = new List<Collider>();
        SideCollider.gameObject.SetActive(true);
    }

    void Start ()
    {
        audioSource = GetComponent<AudioSource>();
	}
	
	void Update ()
    {
        soundDelayElapsed += Time.deltaTime;

        // This permits the spikes to remain under player weight while impaled
        Vector3 spikeUp = transform.up;
        // Each caught body's x and y velocity are scaled by the spike's up vector and z is kept.
        // With an upright spike, up (0, 1, 0), x velocity drops to 0 and y is unchanged.
        foreach (var col in ImpaledColliders)
        {
            // A player root is steered through its main Player rigidbody; anything else through
            // the rigidbody that the collider is attached to, which must exist.
            var player = col.transform.root.GetComponentInChildren<Player>();
            if (player != null)
            {
                var rb = player.GetComponent<Rigidbody>();
                rb.velocity = new Vector3(rb.velocity.x * spikeUp.x, rb.velocity.y * spikeUp.y, rb.velocity.z);
            }
            else
            {
                var rb = col.attachedRigidbody;
                rb.velocity = new Vector3(rb.velocity.x * spikeUp.x, rb.velocity.y * spikeUp.y, rb.velocity.z);
            }
        }
    }

    void OnTriggerEnter(Collider col)
    {
        var player = col.transform.root.GetComponentInChildren<Player>();
        var ragdoll = col.transform.root.GetComponentInChildren<PlayerRagdoll>();

        // Stop rigid bodies from moving past spikes to counter spikes in spring trap
        var spikeUp = transform.up;
        var rbs = new List<Rigidbody>(col.transform.root.GetComponentsInChildren<Rigidbody>());


        bool isRagdoll = false;
        // Any rigidbody under the root sets isRagdoll, so the last branch covers roots with
        // neither Player nor PlayerRagdoll. A rigidbody carrying ResistSpikes ends the method
        // before the collider is recorded, but bodies damped earlier in the loop stay damped.
        foreach (var rb in rbs)
        {
            if (rb != null)
            {
                isRagdoll = true;
                if (rb.GetComponent<ResistSpikes>() != null)
                    return;
                rb.velocity = new Vector3(rb.velocity.x * spikeUp.x, rb.velocity.y * spikeUp.y, rb.velocity.z);
                rb.angularVelocity = Vector3.zero;
            }
        }

        if (player != null)
        {
            var velocity = player.GetComponent<Rigidbody>().velocity;

            // Spike finer blood control
            float impactSpeed = velocity.magnitude;
            // The blood force keeps the spike's up x and z and takes its y from the impact-speed
            // curve.
            Vector3 bloodForce = new Vector3(transform.up.x, ImpactSpeedVsBloodForce.Evaluate(impactSpeed), transform.up.z);
            // The bleed-count curve result is truncated toward zero, so 2.9 gives 2.
            player.InflictBleeding(col.bounds.center, bloodForce, (int)(ImpactSpeedVsBleedCount.Evaluate(impactSpeed)), VoiceType.ImpaleNonLethal);

            // Prevent future collisions
            SideCollider.gameObject.SetActive(false);

            // Check if first time, play sound
            if (!ImpaledColliders.Contains(col))
            {
                PlayStabSound(impactSpeed);

                // Kill player if colliding with critical body part
                if (col.GetComponent<PlayerCriticalBodyPart>() != null)
                {
                    player.Kill(TimeToGOAfterDeath, VoiceType.ImpaleLethal, DeathType.Spikes);
                }
            }
        }
        else if (ragdoll != null)
        {
            var velocity = ragdoll.GetComponent<Rigidbody>().velocity;

            // Spike finer blood control
            float impactSpeed = velocity.magnitude;
            ragdoll.InflictBleeding(col.bounds.center, (int)(ImpactSpeedVsBleedCount.Evaluate(impactSpeed)));

            // Check, play sound
            if (!ImpaledColliders.Contains(col))
            {
                PlayStabSound(impactSpeed);
            }
        }
        else if (isRagdoll)
        {
            var velocity = col.attachedRigidbody.velocity;

            // Check, play sound
            var impactSpeed = velocity.magnitude;
            if (!ImpaledColliders.Contains(col))
            {
                PlayStabSound(impactSpeed);
            }

            // Prevent future collisions
            SideCollider.gameObject.SetActive(false);
        }

        ImpaledColliders.Add(col);
        // Add followed by Distinct keeps each collider once, so a repeat entry leaves the list
        // unchanged.
        ImpaledColliders = ImpaledColliders.Distinct().ToList();
    }

    void PlayStabSound(float impactSpeed)
    {
        // Sounds closer together than MinSoundReplayDelay are dropped, not queued; pitch and
        // volume both follow impact speed.
        if (soundDelayElapsed >= MinSoundReplayDelay)
        {
            soundDelayElapsed = 0;
            audioSource.pitch = ImpactSpeedVsStabSoundPitch.Evaluate(impactSpeed);
            audioSource.PlayOneShot(SE_Stab, ImpactSpeedVsStabSoundVolume.Evaluate(impactSpeed));
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (ImpaledColliders.Contains(col))
            ImpaledColliders.Remove(col);

        // SideCollider comes back only when the last caught collider has left.
        if (ImpaledColliders.Count == 0)
            SideCollider.gameObject.SetActive(true);
    }
}
