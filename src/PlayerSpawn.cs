using UnityEngine;

public class PlayerSpawn : MonoBehaviour
{
    public Vector3 SpawnOffset;

    // Use this for initialization
    private void Awake()
    {
        RaycastHit hit;
        // Moves the spawn onto the first surface below; if nothing is hit, the position stays
        // unchanged. SpawnOffset is not applied here.
        if(Physics.Raycast(transform.position, Vector3.down, out hit))
        {
            transform.position = hit.point;
        }
    }

    void Start ()
    {
        

    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
