/*
 * Ceiling stalagmite trigger: the first Player, PlayerRagdoll or Boulder collider to enter makes
 * its StalagmiteTip fall, once per enable. When FacesUp is set it never fires.
 */
using UnityEngine;

public class Stalagmite : MonoBehaviour
{
    public bool FacesUp;

    [SerializeField] StalagmiteTip Tip;

    bool triggered = false;

	void Start ()
    {
	}
	
	void Update ()
    {
	}

    void OnEnable()
    {
        // Re-enabling re-arms the trigger.
        triggered = false;
    }

    void OnTriggerEnter(Collider col)
    {
        if (FacesUp)
            return;

        if (!triggered)
        {
            if (col.GetComponent<Player>() != null || col.GetComponent<PlayerRagdoll>() != null || col.GetComponent<Boulder>() != null)
            {
                triggered = true;
                Tip.Fall();
            }
        }
    }
}
