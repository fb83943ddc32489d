/*
 * Spring-launch platform. The first collision it feels while idle releases it: the touched body
 * gets an impulse along the platform's forward axis at the contact point, and a sound plays. While
 * released, Update raises the platform above its starting local position by a height curve and
 * stretches the Spring's z scale to match. It returns to idle once ReleaseDuration has passed.
 */
using UnityEngine;

public class SpringTrap : MonoBehaviour
{
    [SerializeField] float ReleaseDuration = 2f;
    [SerializeField] float SpringReleaseForce = 100;
    [SerializeField] float SpringScaleFactor = 1f;
    [SerializeField] float SpringIdleScale = 0.1f;
    [SerializeField] AnimationCurve PlatformHeightVsTime;
    [SerializeField] GameObject Spring;

    [Header("Audio")]
    [SerializeField] AudioClip SE_Spring;
    [SerializeField] float Volume = 0.8f;

    bool SpringReleased;
    float releaseElapsed;
    AudioSource audioSource;

    Vector3 platformRestPos;

    void Start()
    {
        platformRestPos = transform.localPosition;
        audioSource = GetComponent<AudioSource>();
    }

    void Update()
    {
        if (SpringReleased)
        {
            transform.localPosition = platformRestPos + new Vector3(0, PlatformHeightVsTime.Evaluate(releaseElapsed), 0);
            // Spring z scale is the curve height times SpringScaleFactor, never below
            // SpringIdleScale; height 0.02 with factor 1 and idle 0.1 gives 0.1.
            Spring.transform.localScale = new Vector3(Spring.transform.localScale.x, Spring.transform.localScale.y, Mathf.Clamp(PlatformHeightVsTime.Evaluate(releaseElapsed) * SpringScaleFactor, SpringIdleScale, float.MaxValue));

            releaseElapsed += Time.deltaTime;
            if (releaseElapsed >= ReleaseDuration)
            {
                releaseElapsed = 0;
                SpringReleased = false;
            }
        }
        else
        {
            Spring.transform.localScale = new Vector3(Spring.transform.localScale.x, Spring.transform.localScale.y, SpringIdleScale);
        }
    }

    void OnCollisionStay(Collision col)
    {
        if (!SpringReleased)
        {
            // Set before the body lookup, so a contact with no rigidbody still uses up the
            // release.
            SpringReleased = true;
            var rb = col.collider.attachedRigidbody;

            // Get Player Rigid Body if hits Player
            var player = col.collider.transform.root.GetComponentInChildren<Player>();
            // A living Player is pushed through its main rigidbody. Otherwise a ragdoll root is
            // pushed through its chest, and anything else through its own attached rigidbody.
            if (player != null && player.Alive)
            {
                rb = player.GetComponent<Rigidbody>();
            }
            else
            {
                var ragdoll = col.collider.transform.root.GetComponentInChildren<PlayerRagdoll>();
                if (ragdoll != null)
                {
                    rb = ragdoll.Chest.GetComponent<Rigidbody>();
                }
            }

            if (rb != null)
            {
                rb.AddForceAtPosition(transform.forward * SpringReleaseForce, col.contacts[0].point, ForceMode.Impulse);
                audioSource.PlayOneShot(SE_Spring, Volume);
            }
        };
	}
}
