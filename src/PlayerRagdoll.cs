/*
 * Keeps the ragdoll in the z=0 plane and plays a collision sound whose volume comes from a curve
 * of impact speed. Hard impacts spawn blood prefabs at the first contact point. A timer advanced
 * in Update and reset in InflictBleeding limits how often bleeding happens, including calls from
 * other code.
 */
using UnityEngine;

public class PlayerRagdoll : MonoBehaviour
{
    public Transform CameraTarget;
    [Header("Body Parts")]
    public GameObject Head;
    public GameObject Chest;
    public GameObject Hips;
    public GameObject ArmUpper_R;
    public GameObject ArmUpper_L;
    public GameObject ArmLower_R;
    public GameObject ArmLower_L;
    public GameObject Thigh_R;
    public GameObject Thigh_L;
    public GameObject Shin_R;
    public GameObject Shin_L;

    [Header("Movement")]
    public bool LockZPosition = true;

    [SerializeField]
    float ImpactSpeedThreshold = 8f;
    [SerializeField]
    int EmissionPerImpact = 10;
    [SerializeField]
    float MinTimeBetweenBleeds = 0.1f;

    [SerializeField]
    [Header("Blood")]
    GameObject BloodPrefab;

    float timeSinceLastBleed = 0f;

    [SerializeField]
    [Header("Audio")]
    AudioClip SE_Collision;

    [SerializeField]
    AnimationCurve CollisionSpeedVsVolume;

    AudioSource audioSource;


    void OnEnable () {
	}

    void Start()
    {
        // An AudioSource is expected on this same object, because OnCollisionEnter plays through
        // it.
        audioSource = GetComponent<AudioSource>();
    }
	// Update is called once per frame
	void Update ()
    {
        timeSinceLastBleed += Time.deltaTime;

        if(LockZPosition)
        {
            // Only this object's own transform is flattened, after the physics step has moved it.
            transform.position = new Vector3(transform.position.x, transform.position.y, 0f);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        float impactIntensity = collision.relativeVelocity.magnitude;
        audioSource.PlayOneShot(SE_Collision, CollisionSpeedVsVolume.Evaluate(impactIntensity));
        // With a threshold of 8, an impact at speed 8 bleeds, while one at 7.9 only plays the
        // sound.
        if(collision.relativeVelocity.magnitude >= ImpactSpeedThreshold)
        {
            InflictBleeding(collision.contacts[0].point, EmissionPerImpact);
        }

    }

    public void InflictBleeding(Vector3 bleedPosition, int bloodCount)
    {
        // Calls within MinTimeBetweenBleeds of the last bleed are dropped, not queued; with 0.1 s,
        // two impacts 0.05 s apart spawn one batch. A bloodCount of zero or less spawns nothing
        // but still resets the timer.
        if (timeSinceLastBleed >= MinTimeBetweenBleeds)
        {
            timeSinceLastBleed = 0f;
            for (int i = 0; i < bloodCount; i++)
            {
                Instantiate(BloodPrefab, bleedPosition, Quaternion.identity);
            }
        }
    }
}
