using UnityEngine;
using UnityEngine.SceneManagement;

public class Player : MonoBehaviour
{
    public PlayerRagdoll Ragdoll;
    public Rigidbody CenterRigidBody;
    public bool Alive = true;

    public GameObject Chest
    {
        get { return Ragdoll.Chest; }
    }

    public bool FeetInWater { get; private set; }
    public bool HeadInWater { get; private set; }

    [SerializeField]
    [Header("Blood")]
    GameObject BloodPrefab;

    [SerializeField]
    [Header("Game Over")]
    float GameOverFadeDuration = 1f;

    [SerializeField]
    [Header("Voice")]
    AudioClip VO_ImpaleNonLethal;
    [SerializeField]
    AudioClip VO_ImpaleLethal;

    AudioSource audioSource;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public void InflictBleeding(Vector3 bleedPosition, Vector3 bloodForce, int bloodCount, VoiceType voice)
    {
        for (int i = 0; i < bloodCount; i++)
        {
            GameObject blood = Instantiate(BloodPrefab, bleedPosition, Quaternion.identity) as GameObject;
            blood.GetComponent<Rigidbody>().AddForce(bloodForce, ForceMode.Impulse);
        }
        Say(voice);
    }

    /// <summary>
    /// Only the first call counts; the level restarts through the screen fade.
    /// </summary>
    public void Kill(float timeToGameOver, VoiceType voice, DeathType deathType)
    {
        if (!Alive)
            return;

        Alive = false;
        Say(voice);
        Debug.Log("Player died: " + deathType);
        ScreenFader.Instance.FadeOutToScene(timeToGameOver, GameOverFadeDuration, SceneManager.GetActiveScene().name);
    }

    public void SetWaterState_Feet(bool inWater)
    {
        FeetInWater = inWater;
    }

    public void SetWaterState_Head(bool inWater)
    {
        HeadInWater = inWater;
    }

    void Say(VoiceType voice)
    {
        switch (voice)
        {
            case VoiceType.ImpaleNonLethal:
                audioSource.PlayOneShot(VO_ImpaleNonLethal, 1f);
                break;
            case VoiceType.ImpaleLethal:
                audioSource.PlayOneShot(VO_ImpaleLethal, 1f);
                break;
        }
    }
}
